/// <summary>
/// A health container event without arguments (each frame of invincibility).
/// </summary>
public delegate void DelHealthEventVoid();
