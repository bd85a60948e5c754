/// <summary>
/// The pose the player takes when interacting with something.
/// </summary>
public enum IInteractFeedbackStyle
{
    SitDown,
    TurnBack
}
