/*
 * DoUndoEvent extends DoEvent by invoking onDisable whenever the component is disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class NewBehaviourScript : MonoBehaviour {

  void Start() {

  }

  void Update() {

  }
}


public class DoUndoEvent : DoEvent {
  public UnityEvent onDisable;
  public void OnDisable() {
    onDisable.Invoke();
  }
}
