/// <summary>
/// The kinds of effect a HealthChanger applies to a health container.
/// </summary>
public enum HealthEffectType
{
    Damage,
    UnparriableDamage,
    DamageExplosion,
    Heal,
    MaxHealthChange,
    InstantDeath
}
