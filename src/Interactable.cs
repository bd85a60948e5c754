/*
 * General interactable that forwards each interaction step to an inspector UnityEvent, with
 * virtual methods for subclasses to extend.
 */
using UnityEngine;
using UnityEngine.Events;

public class Interactable : MonoBehaviour, IInteractable, IInteractableWithFeedback
{
    public event DelInteractableEvent OnDisabled;

    public UnityEvent onInteract, onInteractAnimationEnded, onPreInteract, onTouched, onUntouched;

    public Sprite interactIcon;
    public IInteractFeedbackStyle interactStyle;

    /// <summary>
    /// Lets InteractorController drop this interactable when it is disabled.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (OnDisabled != null)
            OnDisabled(this);
    }

    public virtual void Interact(PlayerController player)
    {
        onInteract.Invoke();
    }

    public virtual void InteractAnimationCallback()
    {
        onInteractAnimationEnded.Invoke();
    }

    public virtual void PreInteractFeedback(float amountOfFeedback)
    {
        onPreInteract.Invoke();
    }

    public virtual void TouchedFeedback()
    {
        onTouched.Invoke();
    }

    public virtual void UntouchedFeedback()
    {
        onUntouched.Invoke();
    }

    /// <summary>
    /// Uses the assigned sprite, otherwise the HUD "Check" icon, otherwise null.
    /// </summary>
    public virtual Sprite GetInteractIcon()
    {
        if (interactIcon != null)
        {
            return interactIcon;
        }
        else
        {
            HUDManager hud = PersistentSingleton<HUDManager>.instance;
            if (hud != null)
                return hud.GetInteractIcon(HUDManager.InteractIconID.Check);
        }
        return null;
    }

    /// <summary>
    /// Disabling the component makes it refuse interaction.
    /// </summary>
    public virtual bool CanInteract()
    {
        return enabled;
    }

    public virtual IInteractFeedbackStyle HowToInteractWith()
    {
        return interactStyle;
    }

    Transform IInteractable.transform { get { return this.transform; } }
}
