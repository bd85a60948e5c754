// Stand-in for UnityEngine.EventSystems.BaseEventData and PointerEventData, headless.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        // Screen position of the pointer.
        public Vector2 position { get; set; }
    }
}
