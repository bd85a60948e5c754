/// <summary>
/// A button input (down, up or held).
/// </summary>
public delegate void DelButtonEvent();
