/*
 * Turns a list of Switchable objects on or off one after another, waiting firstDelay before the
 * first and delay after each. Delayed requests run in a coroutine that restarts on every request,
 * while immediate requests set every item at once. When waitsForCommandOn or waitsForCommandOff is
 * set, TurnOn or TurnOff only records the wanted state in _commandValue, and CommandStart later
 * runs it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;



public class DelayedSwitchable : MonoBehaviour, ISwitchable {
  public float delay = 1f;
  public float firstDelay;

  public Switchable[] switchables;

  [InspectorHelp("If true, delays will only start counting after command has been sent. Doesn't affect immediate", InspectorHelpAttribute.MessageType.Info)]
  public bool waitsForCommandOff;
  public bool waitsForCommandOn;


  [SerializeField, ReadOnly]
  private bool _isOn;
  private bool _commandValue; //bool que indica se ao finalizar o comando o objeto vai ficar on ou off. Do not confuse with _isOn
  private bool _started;

  public void Switch() {
    SetOnDelayed(!_isOn);
  }

  public void CommandStart() {
    SetOnDelayed(_commandValue);
  }

  [Button]
  public void TurnOff() {
    // _started makes sure the first request is applied even when it matches the default _isOn.
    if (_started && !_isOn) {
      return;
    }

    if (!waitsForCommandOff) {
      SetOnDelayed(false);
    } else {
      _commandValue = false;
    }
  }

  public void TurnOffImmediate() {
    if (_started && !_isOn) {
      return;
    }

    SetOnImmediate(false);
  }

  [Button]
  public void TurnOn() {
    if (_started && _isOn) {
      return;
    }
    if (!waitsForCommandOn) {
      SetOnDelayed(true);
    } else {
      _commandValue = true;
    }
  }

  public void TurnOnImmediate() {
    if (_started && _isOn) {
      return;
    }

    SetOnImmediate(true);
  }

  private void SetOnImmediate(bool value) {
    _started = true;
    _isOn = value;
    _commandValue = value;
    // Stopping any running sequence first prevents an older on/off run from switching items after
    // this request.
    StopAllCoroutines();

    foreach (var item in switchables) {
      item.SetState(value);
    }
  }

  private void SetOnDelayed(bool value) {
    _started = true;
    _isOn = value;
    _commandValue = value;
    // Stopping any running sequence first prevents an older on/off run from switching items after
    // this request.
    StopAllCoroutines();
    StartCoroutine(Coroutine(value));
  }

  IEnumerator Coroutine(bool turningOn) {
    if (firstDelay > 0f) {
      yield return new WaitForSeconds(firstDelay);
    }

    foreach (var item in switchables) {
      if (turningOn) {
        item.TurnOn();
      } else {
        item.TurnOff();
      }

      // The wait also follows the last item, so the coroutine ends delay seconds after it.
      yield return new WaitForSeconds(delay);
    }
  }
}
