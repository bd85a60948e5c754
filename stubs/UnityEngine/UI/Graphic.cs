// Stand-in for UnityEngine.UI.Graphic (base of Text and Image), headless: keeps its colour, draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // Sizes the graphic to its content; a plain graphic has none to size to.
        public virtual void SetNativeSize()
        {
        }
    }
}
