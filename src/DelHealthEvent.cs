/// <summary>
/// A health container event carrying the container (invincibility start/finish, disabled, parry start/end).
/// </summary>
public delegate void DelHealthEvent(IHealthContainer container);
