// Stand-in for UnityEngine.UI.Image, headless: keeps its sprite, colour and fill, draws nothing.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        // Gives the image the size of its sprite in pixels.
        public override void SetNativeSize()
        {
            if (_sprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = _sprite.rect.size;
            }
        }
    }
}
