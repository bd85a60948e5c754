/*
 * Lets a clicked page tell its parent scroll snap to move to that page's screen number, which
 * stays 0 unless SetPageNumber is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class ScrollSnapPage : MonoBehaviour, IPointerClickHandler
{
    private ScrollSnapBase _base;
    private int _pageNumber;

    protected virtual void OnEnable()
    {
        // Looked up again on each enable, so a page activated after being parented finds its new
        // scroll snap.
        _base = GetComponentInParent<ScrollSnapBase>();
    }

    public void SetPageNumber(int i)
    {
        _pageNumber = i;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_base != null)
        {
            _base.GoToScreen(_pageNumber);
        }
    }
}
