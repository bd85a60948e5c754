// Stand-in for UnityEngine.UI.Shadow (a text or image shadow effect), headless: keeps its colour.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }
}
