/*
 * Implements an on/off switch that mirrors its state onto lists of GameObjects and Behaviours.
 * Items in the "when on" lists follow the state, and the other lists take the opposite. TurnOn and
 * TurnOff also fire their UnityEvents, while Switch and SetOn change state without events. The
 * Immediate variants act the same as the plain ones.
 */
using Dandara;
using UnityEngine;
using UnityEngine.Events;

public class SimpleSwitchable : MonoBehaviour, ISwitchable
{
    public bool startsOn;
    public bool notSwitchOnImmediate;
    public GameObject[] activatedWhenOn;
    public GameObject[] deactivatedWhenOn;
    public Behaviours behaviours;
    public UnityEvent whenTurnOn;
    public UnityEvent whenTurnOff;

    [ReadOnly]
    public bool isOn;

    [System.Serializable]
    public class Behaviours
    {
        public Behaviour[] enabledWhenOn;
        public Behaviour[] disabledWhenOn;
    }

    public void Switch()
    {
        SetOn(!isOn);
    }

    public void TurnOff()
    {
        SetOn(false);
        whenTurnOff.Invoke();
    }

    public void TurnOffImmediate()
    {
        TurnOff();
    }

    public void TurnOn()
    {
        SetOn(true);
        whenTurnOn.Invoke();
    }

    public void TurnOnImmediate()
    {
        TurnOn();
    }
    public void SetOn(bool value)
    {
        // Null entries are skipped, so blank inspector slots are allowed. Passing the current
        // state reapplies it to every list.
        isOn = value;

        foreach (GameObject g in activatedWhenOn)
        {
            if (g == null) continue;
            g.SetActive(value);
        }
        foreach (GameObject g in deactivatedWhenOn)
        {
            if (g == null) continue;
            g.SetActive(!value);
        }
        

        foreach (Behaviour b in behaviours.enabledWhenOn)
        {
            if (b == null) continue;
            b.enabled = value;
        }
        foreach (Behaviour b in behaviours.disabledWhenOn)
        {
            if (b == null) continue;
            b.enabled = !value;
        }
    }
}
