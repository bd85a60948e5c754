/// <summary>
/// A health container event carrying a flag (invincible forever turned on or off).
/// </summary>
public delegate void DelHealthEventBool(bool value);
