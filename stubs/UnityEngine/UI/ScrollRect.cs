// Stand-in for UnityEngine.UI.ScrollRect, headless: keeps its content and viewport, scrolls nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
    }
}
