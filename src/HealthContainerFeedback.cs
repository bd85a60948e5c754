/*
 * Base for components that react to an IHealthContainer on the same object. A subclass opts into
 * damage, invincibility or death callbacks by implementing the nested interfaces. Awake caches the
 * container and the interface casts, OnEnable subscribes the implemented methods, and OnDisable
 * removes them. Subclasses that override Awake, OnEnable or OnDisable must call the base version,
 * or no callback gets wired.
 */
using UnityEngine;

[RequireComponent(typeof(IHealthContainer))]
public abstract class HealthContainerFeedback : MonoBehaviour
{
    public interface HealthContainerDamageFeedback
    {
        void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin);
    }

    public interface HealthContainerInvincibleFeedback
    {
        void OnInvincible(IHealthContainer container);
        void OnNotInvincible(IHealthContainer container);
        void UpdateInvincible();
    }

    public interface HealthContainerDeathFeedback
    {
        void OnHealthDeath(HealthEffectType type, IHealthContainer health);
    }



    private HealthContainerFeedback.HealthContainerDamageFeedback damage;
    private HealthContainerFeedback.HealthContainerInvincibleFeedback invincible;
    private HealthContainerFeedback.HealthContainerDeathFeedback death;
    protected IHealthContainer health;

    

    protected virtual void Awake()
    {
        health = GetComponent<IHealthContainer>();        
        // The as cast yields null when the interface is not implemented, which the null checks in
        // OnEnable and OnDisable rely on.
        damage = this as HealthContainerFeedback.HealthContainerDamageFeedback;
        invincible = this as HealthContainerFeedback.HealthContainerInvincibleFeedback;
        death = this as HealthContainerFeedback.HealthContainerDeathFeedback;
    }

    protected virtual void OnEnable()
    {
        if (damage != null)
        {
            health.OnHealthChange += damage.OnHealthChange;
        }

        if (invincible != null)
        {
            health.OnStartInvincible += invincible.OnInvincible;
            health.OnFinishInvincible += invincible.OnNotInvincible;
            // OnUpdateInvincible is the per-tick driver for timers such as BlinkingOnInvincible's.
            health.OnUpdateInvincible += invincible.UpdateInvincible;
        }
        if (death != null)
        {
            health.OnDie += death.OnHealthDeath;
        }
    }

    protected virtual void OnDisable()
    {
        if (damage != null)
        {
            health.OnHealthChange -= damage.OnHealthChange;
        }
        if (invincible != null)
        {
            health.OnStartInvincible -= invincible.OnInvincible;
            health.OnFinishInvincible -= invincible.OnNotInvincible;
            health.OnUpdateInvincible -= invincible.UpdateInvincible;
        }
        if (death != null)
        {
            health.OnDie -= death.OnHealthDeath;
        }
    }

}
