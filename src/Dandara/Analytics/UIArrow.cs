using UnityEngine;
using UnityEngine.UI;

namespace Dandara.Analytics
{
    /// <summary>
    /// A UI arrow from one local point to another: the rect starts at the pivot on its left edge,
    /// points along +x and is as long as the distance; its height is the arrow's width. The body
    /// and any head images in children share one colour.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class UIArrow : MonoBehaviour
    {
        public void SetColor(Color color)
        {
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
            {
                graphic.color = color;
            }
        }

        /// <summary>
        /// Places the arrow in its parent's space, keeping the current width.
        /// </summary>
        public void SetFromTo(Vector3 from, Vector3 to)
        {
            RectTransform rect = (RectTransform)transform;
            Vector3 vector = to - from;
            rect.pivot = new Vector2(0.0f, 0.5f);
            rect.localPosition = from;
            rect.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg);
            rect.sizeDelta = new Vector2(vector.magnitude, rect.sizeDelta.y);
        }

        public void SetWidth(float width)
        {
            RectTransform rect = (RectTransform)transform;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, width);
        }
    }
}
