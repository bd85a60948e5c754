/// <summary>
/// An event of an interactable, carrying the interactable.
/// </summary>
public delegate void DelInteractableEvent(IInteractable interactable);
