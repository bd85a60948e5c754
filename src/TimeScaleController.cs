/*
 * Lets a scene object set the game's time scale through GameManager on start, enable or disable,
 * easing to timeScaleOn or timeScaleOff over timeToOn or timeToOff seconds; a time of zero applies
 * at once, and SetTimeScale refuses calls during pause.
 */
using UnityEngine;

public class TimeScaleController : MonoBehaviour
{
    public bool onOnEnable;
    public bool onOnStart;
    public bool offOnDisable;

    public float timeToOn;
    public float timeToOff;
    public float timeScaleOn = 1;
    public float timeScaleOff = 1;
    
    void Awake()
    {
        
    }

    void Start()
    {
        if (onOnStart)
        {
            TurnOn();    
        }
    }

    public void OnEnable()
    {
        if (onOnEnable)
        {
            TurnOn();
        }
    }

    public void OnDisable()
    {
        if (offOnDisable)
        {
            TurnOff();
        }
    }
    
    public void TurnOn()
    {
        PersistentSingleton<GameManager>.instance.SetTimeScale(timeScaleOn, timeToOn);
    }

    public void TurnOff()
    {
        PersistentSingleton<GameManager>.instance.SetTimeScale(timeScaleOff, timeToOff);
    }
}
