using UnityEngine;

/// <summary>
/// Base class for hit feedback. A parry is sent to the same OnHit method as a normal hit.
/// </summary>
[RequireComponent(typeof(HealthChanger))]
public abstract class HealthChangerFeedback : MonoBehaviour
{
    
    private HealthChanger changer;

    //If the object is going to have feedback on hit.
    public bool happenOnHit = true;

    //If the object is going to have feedback when parried.
    public bool happenOnParried = false;


    private void Awake()
    {
        changer = GetComponent<HealthChanger>();
    }

    /// <summary>
    /// The flags are read on both enable and disable, so they should not be changed while the
    /// component is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (happenOnHit) changer.OnHit += OnHit;
        if (happenOnParried) changer.OnParried += OnHit;
    }

    private void OnDisable()
    {
        if (happenOnHit) changer.OnHit -= OnHit;
        if (happenOnParried) changer.OnParried -= OnHit;
    }


    public abstract void OnHit(HealthChanger damager, IHealthContainer damaged);
}
