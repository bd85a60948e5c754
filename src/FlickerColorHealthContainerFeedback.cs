/*
 * Drives the FlickerColor base from HealthContainer events. Each health change plays a single
 * colour flick, and invincibility flickers continuously from its start event until its finish
 * event. flickerOnInvincible is read in both OnEnable and OnDisable to decide whether the
 * invincibility handlers are subscribed.
 */
using UnityEngine;

[RequireComponent(typeof(HealthContainer))]
public class FlickerColorHealthContainerFeedback : FlickerColor
{
    private HealthContainer health;
    public bool flickerOnInvincible = true;
    public Color hurtColor = Color.red;
    public Color healColor = Color.green;
    public float outTime = 0.25f;

    private void Awake()
    {
        health = GetComponent<HealthContainer>();
    }

    public void OnEnable()
    {
        if (flickerOnInvincible)
        {
            health.OnStartInvincible += OnStartInvincible;
            health.OnFinishInvincible += OnEndInvincible;
        }

        health.OnHealthChange += OnHealthChange;
    }

    public void OnDisable()
    {
        if (flickerOnInvincible)
        {
            health.OnStartInvincible -= OnStartInvincible;
            health.OnFinishInvincible -= OnEndInvincible;
        }

        health.OnHealthChange -= OnHealthChange;
    }

    private void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        // The heal colour is used for heals and for any change with a negative amount; every other
        // change uses hurtColor.
        if (type == HealthEffectType.Heal || amount < 0f)
        {
            FlickOnce(healColor, 0f, outTime);
        }
        else
        {
            FlickOnce(hurtColor, 0f, outTime);
        }
        
    }

    private void OnStartInvincible(IHealthContainer container)
    {
        StartFlicking();
    }

    private void OnEndInvincible(IHealthContainer container)
    {
        StopFlicking();
    }

}
