using UnityEngine;

/// <summary>
/// Something the player can touch and interact with (a door, a camp, a chest, a dialogue...).
/// </summary>
public interface IInteractable
{
    /// <summary>
    /// Raised when the interactable gets disabled, so whoever is touching it lets it go.
    /// </summary>
    event DelInteractableEvent OnDisabled;

    Transform transform { get; }

    bool CanInteract();
    void Interact(PlayerController player);
    void InteractAnimationCallback();
    void TouchedFeedback();
    void UntouchedFeedback();
}
