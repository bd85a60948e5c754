/*
 * While its UI element is selected, shows a marker transform. If changeY is set, it also moves the
 * marker to this element's height. Deselecting hides the marker.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangePositionOnSelect : MonoBehaviour, ISelectHandler, IDeselectHandler {

    public RectTransform transformToChangePosition;
    public bool changeX;
    public bool changeY;

    RectTransform thisRect;
    Vector2 startPos;

    private void Awake() {
        thisRect = GetComponent<RectTransform>();
        startPos = thisRect.position;
    }

    /// <summary>
    /// Covers the case where this object is already the selected one at the moment it becomes
    /// enabled.
    /// </summary>
    private void OnEnable() {
        if(EventSystem.current.currentSelectedGameObject == this.gameObject){
            SetPosition();
        }
    }

    public void OnSelect(BaseEventData eventData){
        SetPosition();
    }

    public void OnDeselect(BaseEventData eventData){
        transformToChangePosition.gameObject.SetActive(false);
    }

    void SetPosition(){
        transformToChangePosition.gameObject.SetActive(true);
        if(changeY) {
            // World y is taken from this element, then local x is set to 0 while local y is kept.
            transformToChangePosition.position = new Vector3(transformToChangePosition.position.x, thisRect.position.y);
            transformToChangePosition.localPosition = new Vector2(0, transformToChangePosition.localPosition.y);
        }
    }

}
