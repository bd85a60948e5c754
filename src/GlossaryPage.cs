/*
 * Fades and shrinks a glossary page as a distance value grows, recomputing every visual from that
 * value alone on each UpdateBasedOnDistance call.
 */
using Dandara.Audio;
using UnityEngine;
using UnityEngine.UI;

public class GlossaryPage : ScrollSnapPage
{
    public RectTransform rect;
    public RectTransform content;
    public Text textDescription;
    public Text textTitle;
    public Image imageRibbon;
    public RectTransform rectIcon;
    public Image imageIcon;
    
    private Vector2 maxContentSize = new Vector2(150, 190);
    private Vector2 minContentSize = new Vector2(90, 114);

    private Shadow _titleShadow;
    private Shadow _descShadow;
    
    void Start()
    {
        // Either text may have no Shadow; the null checks below skip it, and they also cover calls
        // made before Start.
        _titleShadow = textTitle.GetComponent<Shadow>();
        _descShadow = textDescription.GetComponent<Shadow>();
    }

    public void UpdateBasedOnDistance(float distance)
    {
        if (_titleShadow != null)
        {
            // Text and shadow alpha is 1 - 3 * distance kept within 0..1: distance 0.2 gives 0.4,
            // and from about 0.33 on the text is invisible.
            _titleShadow.effectColor = new Color(_titleShadow.effectColor.r, _titleShadow.effectColor.g, _titleShadow.effectColor.b, Mathf.Clamp(1 - (distance * 3f), 0, 1));
        }
        if (_descShadow  != null)
        {
            _descShadow.effectColor = new Color(_descShadow.effectColor.r, _descShadow.effectColor.g, _descShadow.effectColor.b, Mathf.Clamp(1 - (distance * 3f), 0, 1));
        }
        textTitle.color = new Color(textTitle.color.r, textTitle.color.g, textTitle.color.b, Mathf.Clamp(1 - (distance * 3), 0, 1));
        textDescription.color = new Color(textDescription.color.r, textDescription.color.g, textDescription.color.b, Mathf.Clamp(1 - (distance * 3), 0, 1));
        // The ribbon fades three times slower, reaching zero at distance 1.
        imageRibbon.color = new Color(imageRibbon.color.r, imageRibbon.color.g, imageRibbon.color.b, Mathf.Clamp(1 - (distance), 0, 1));

        // Size runs from maxContentSize at distance 0 to minContentSize at 1, e.g. (120, 152) at
        // 0.5; it is not clamped, so larger distances go below the minimum.
        content.sizeDelta = new Vector2(maxContentSize.x - ((maxContentSize.x - minContentSize.x) * distance), maxContentSize.y - ((maxContentSize.y - minContentSize.y) * distance));

        // The icon y moves from -70 by 5 per unit of distance, giving -65 at distance 1, and its
        // alpha below never drops under 0.6.
        rectIcon.anchoredPosition = new Vector2(rectIcon.anchoredPosition.x, -70 + (distance * 5f));

        imageIcon.color = new Color(imageIcon.color.r, imageIcon.color.g, imageIcon.color.b, Mathf.Clamp(1 - (distance), 0.6f, 1));
    }
}
