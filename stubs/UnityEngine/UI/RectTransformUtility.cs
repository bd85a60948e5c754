// Stand-in for UnityEngine.RectTransformUtility, headless.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // There is no camera between the UI and the screen here: a RectTransform covers its
        // rect placed at its world position (scale and rotation ignored).
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null)
            {
                return false;
            }
            Vector3 position = rect.position;
            Rect r = rect.rect;
            float x = screenPoint.x - position.x;
            float y = screenPoint.y - position.y;
            return x >= r.xMin && x <= r.xMax && y >= r.yMin && y <= r.yMax;
        }
    }
}
