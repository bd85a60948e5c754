/*
 * Invokes onUntouch when a pointer is released while still over this RectTransform, so a release
 * after dragging outside does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class HUDOnUntouchEvent : MonoBehaviour,IPointerUpHandler
{
    public UnityEvent onUntouch;
    private RectTransform rect;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(RectTransformUtility.RectangleContainsScreenPoint(rect,eventData.position))
        {
            onUntouch.Invoke();
        }
    }
}
