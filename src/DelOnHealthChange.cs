/// <summary>
/// Raised when a health container's health (or maximum) changes, or when a change is parried.
/// </summary>
public delegate void DelOnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin);
