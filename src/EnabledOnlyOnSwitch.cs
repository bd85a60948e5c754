/*
 * Stores an Enabler reference for the inspector; no code here reads it.
 */
using UnityEngine;
using DG.Tweening;

public class EnabledOnlyOnSwitch : MonoBehaviour {
  public Enabler enabledOnSwitch;

  private void Awake() {
  }
}
