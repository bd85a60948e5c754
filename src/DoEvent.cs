/*
 * Fires the inherited event on enable when doOnEnable is set, either at once or after waiting a
 * frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DoEvent : GeneralUnityEvent {
  public bool doOnEnable;
  public bool doNextFrame;
  public bool doNextFixedFrame;

  public void OnEnable() {
    if (doOnEnable) {
      if (doNextFrame || doNextFixedFrame) {
        StartCoroutine(WaitForFramesRoutine());
      } else {
        InvokeEvent();
      }
    }
  }

  /// <summary>
  /// With both flags set, it waits for the end of the frame and then the next fixed update before
  /// invoking the event.
  /// </summary>
  IEnumerator WaitForFramesRoutine() {
    if (doNextFrame) {
      yield return new WaitForEndOfFrame();
    }
    if (doNextFixedFrame) {
      yield return new WaitForFixedUpdate();
    };

    InvokeEvent();
  }
}
