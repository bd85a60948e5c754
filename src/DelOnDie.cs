/// <summary>
/// Raised when a health container dies.
/// </summary>
public delegate void DelOnDie(HealthEffectType type, IHealthContainer health);
