/*
 * Interactable that plays its DialogueController on interaction and finishes the dialogue when the
 * player leaves range; its icon comes from the HUD by iconID.
 */
using DialogueSystem;
using UnityEngine;

[RequireComponent(typeof(DialogueController))]
public class DialogueInteractable : MonoBehaviour, IInteractable
{
    private DialogueController _control;
    public HUDManager.InteractIconID iconID = HUDManager.InteractIconID.Talk;
    public event DelInteractableEvent OnDisabled;

    public void Interact(PlayerController player)
    {
        _control.Play();
    }

    public void InteractAnimationCallback()
    {
    }

    public void PreInteractFeedback(float amountOfFeedback)
    {
    }

    public void TouchedFeedback()
    {
    }

    /// <summary>
    /// Leaving the interaction range ends the conversation.
    /// </summary>
    public void UntouchedFeedback()
    {
        _control.Finish();
    }

    private void Start()
    {
        // Cached in Start, so Interact or UntouchedFeedback before Start would meet a null
        // controller.
        _control = GetComponent<DialogueController>();
    }

    public Sprite GetInteractIcon()
    {
        HUDManager hud = PersistentSingleton<HUDManager>.instance;
        if (hud != null)
            return hud.GetInteractIcon(iconID);

        return null;
    }

    public bool CanInteract()
    {
        return true;
    }

    /// <summary>
    /// Lets InteractorController drop this interactable when it is disabled.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (OnDisabled != null)
            OnDisabled(this);
    }

    Transform IInteractable.transform { get { return this.transform; } }
}
