// Stand-in for the UnityEngine.UI layout components (LayoutElement, layout groups), headless: they keep their settings, place nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        // -1 means "not set", as in Unity.
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
