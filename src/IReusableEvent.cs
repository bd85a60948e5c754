/// <summary>
/// An event of a reusable object (it finished).
/// </summary>
public delegate void IReusableEvent();
