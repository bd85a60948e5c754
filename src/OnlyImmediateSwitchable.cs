/*
 * Implements ISwitchable by passing only the immediate turn-on and turn-off calls to its
 * Switchables, while TurnOn, TurnOff and Switch do nothing.
 */
using UnityEngine;

/**
 * A switchable base... But it only calls the INSTANTANOUS methods of the switchables it belongs to
 */
public class OnlyImmediateSwitchable : MonoBehaviour, ISwitchable {

    public Switchable[] switchables;

    [ReadOnly][SerializeField]
    private bool _isOn;

    private bool _started;

    public void TurnOffImmediate() {
        // The first call always applies, so the Switchables get a starting state, and later
        // repeats of the current state are ignored.
        if (_started && !_isOn) {
            return;
        }

        SetOnImmediate (false);
    }

    public void TurnOnImmediate() {
        if (_started && _isOn) {
            return;
        }

        SetOnImmediate (true);
    }

    private void SetOnImmediate(bool value) {
        _started = true;
        _isOn = value;
        foreach (Switchable s in switchables) {
            s.SetState (value);
        }
    }

    public void TurnOn() {
    }

    public void TurnOff() {
    }

    public void Switch() {
    }
}
