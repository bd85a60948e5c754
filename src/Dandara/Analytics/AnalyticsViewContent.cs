/*
 * Base for clickable map overlay items. Hovering asks AnalyticsViewManager to show the item
 * quickly, and clicking adds it to the shown content. The default GUI prints the object's name,
 * and subclasses call it first before adding their own rows.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dandara.Analytics
{
    public class AnalyticsViewContent : MonoBehaviour, IAnalyticsInfoView, IPointerEnterHandler, IPointerClickHandler
    {
        public virtual void GUI()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(this.gameObject.name);
            GUILayout.EndHorizontal();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            AnalyticsViewManager.instance.AddShowContent(this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            AnalyticsViewManager.instance.FastShowContent(this);
        }
    }
}
