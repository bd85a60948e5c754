/// <summary>
/// An interactable that tells which pose the player takes when interacting with it.
/// </summary>
public interface IInteractableWithFeedback
{
    IInteractFeedbackStyle HowToInteractWith();
}
