/*
 * Shows gameObjectToEnable while this UI element is selected and hides it again when the element
 * is deselected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SetActiveOnSelect : MonoBehaviour, ISelectHandler, IDeselectHandler {

    public GameObject gameObjectToEnable;

    public void OnSelect(BaseEventData eventData){
        gameObjectToEnable.SetActive(true);
    }

    public void OnDeselect(BaseEventData eventData){
        gameObjectToEnable.SetActive(false);
    }

}
