using UnityEngine;

/// <summary>
/// Something that holds health and can be damaged, healed or killed (a HealthContainer, or an object sharing one).
/// </summary>
public interface IHealthContainer
{
    event DelOnHealthChange OnHealthChange;
    event DelOnDie OnDie;
    event DelHealthEvent OnJustBeenDisabled;
    event DelHealthEvent OnStartInvincible;
    event DelHealthEvent OnFinishInvincible;
    event DelHealthEventVoid OnUpdateInvincible;
    event DelOnHealthChange OnParry;

    bool IsDead { get; }
    GameObject gameObject { get; }
    Transform transform { get; }
    bool isActiveAndEnabled { get; }

    /// <summary>
    /// Applies an amount of the given effect. Returns true when the effect was blocked (parried or not accepted).
    /// </summary>
    bool Change(int amount, HealthEffectType type = HealthEffectType.Damage, HealthChanger origin = null);
    void Die(HealthEffectType type);
    int GetCurrentHealth();
    int GetMaxHealth();
    bool IsAlliedToPlayer();
    string GetTag();
    Vector2 GetTargetPosition();
}
