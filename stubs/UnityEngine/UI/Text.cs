// Stand-in for UnityEngine.UI.Text, headless: keeps the text and its settings, draws nothing.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] private string _text = string.Empty;
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle = FontStyle.Normal;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;
        public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
    }
}
