/*
 * Dims and shrinks a page as distance grows: alpha is 1 - 0.35 * distance kept within 0.6..1 and
 * scale within 0.85..1, so distance 0.2 gives 0.93 for both and scale stops shrinking from about
 * 0.43.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalPageAnimation : MonoBehaviour
{
    public Text text;
    public RectTransform rect;
    public RectTransform content;

    public void UpdateBasedOnDistance(float distance)
    {
        text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.Clamp(1 - (distance * 0.35f), 0.6f, 1));
        float size = Mathf.Clamp(1 - (distance * 0.35f), 0.85f, 1);
        content.localScale = new Vector3(size, size, size);
    }
}
