/*
 * Abstract base for a chest the player can interact with: subclasses decide whether it is used
 * (IsUsed), what an interaction starts (OnInteractWithChest) and what using it does (OnUseChest).
 * Interact plays a punch tween and a sound picked by the used state, calls the subclass hook, then
 * sets the animator's "On" flag. That flag is set either right away or later in
 * InteractAnimationCallback, depending on animateWhenPlayerAnimationEnds. Touch and untouch sounds
 * stop once the chest is used. The save key joins the active scene name to the serialized
 * _uniqueSceneID.
 */
using Rewired;
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public abstract class ChestInteractable : MonoBehaviour, IInteractable, IInteractableWithFeedback
{
    private Animator _animator;

    [Header("Interactable")]
    public Sprite interactIcon;

    /// <summary>
    /// Returned by HowToInteractWith while the chest is unused; interactEmptyStyle is returned once
    /// IsUsed is true.
    /// </summary>
    public IInteractFeedbackStyle interactStyle = IInteractFeedbackStyle.TurnBack;
    public IInteractFeedbackStyle interactEmptyStyle;

    public event DelInteractableEvent OnDisabled;

    [SerializeField]
    [Header("Saving")]
    private string _uniqueSceneID;

    [Header("Feedbacks")]
    public Transform transformToTween;

    /// <summary>
    /// When false, the punch tween plays only if the chest was still unused at the moment of
    /// interaction.
    /// </summary>
    public bool tweenIfUsed = true;
    public PunchFeedbackInspector tweenInfo = new PunchFeedbackInspector();

    /// <summary>
    /// When true, the animator update waits for InteractAnimationCallback instead of happening
    /// inside Interact.
    /// </summary>
    public bool animateWhenPlayerAnimationEnds = false;

    public SoundsInspector sfxInfo = new SoundsInspector();

    [Serializable]
    public class SoundsInspector
    {
        public SoundEffect sfxOnPreInteract = new SoundEffect();
        public SoundEffect sfxOnInteract = new SoundEffect();
        public SoundEffect sfxOnInteractUsed = new SoundEffect();
        public SoundEffect sfxOnTouch = new SoundEffect();
        public SoundEffect sfxOnUntouch = new SoundEffect();
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor; it defaults the tween
    /// target to this object.
    /// </summary>
    private void Reset()
    {
        if (transformToTween == null)
        {
            transformToTween = this.transform;
        }
    }

    /// <summary>
    /// Lets listeners such as InteractorController drop their reference to this chest when it is
    /// disabled.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (OnDisabled != null)
            OnDisabled(this);
    }

    /// <summary>
    /// The animator is cached here, so UpdateAnimator must not run before Start or it meets a null
    /// _animator.
    /// </summary>
    private void Start()
    {
        _animator = GetComponent<Animator>();
        UpdateAnimator();
    }

    protected string GetUniqueID()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + _uniqueSceneID;
    }

    private void UpdateAnimator()
    {
        // "On" stays true while the chest is unused and turns false once IsUsed reports true.
        _animator.SetBool("On", !IsUsed());
    }

    public IInteractFeedbackStyle HowToInteractWith()
    {
        if (IsUsed())
            return interactEmptyStyle;
        else
            return interactStyle;
    }

    public bool CanInteract()
    {
        return true;
    }

    public void Interact(PlayerController player)
    {
        // Feedback reads IsUsed before OnInteractWithChest runs, so the tween and sound match the
        // state before this interaction.
        FeedbackInteract(IsUsed());
        OnInteractWithChest();

        if (!animateWhenPlayerAnimationEnds)
            UpdateAnimator();
    }

    /// <summary>
    /// Runs OnUseChest; InteractorController.InteractAnimationEnded calls this on its current
    /// interactable.
    /// </summary>
    public void InteractAnimationCallback()
    {
        OnUseChest();

        if (animateWhenPlayerAnimationEnds)
            UpdateAnimator();
    }

    /// <summary>
    /// Uses the chest's own sprite, otherwise the HUD "Check" icon, otherwise null when no
    /// HUDManager exists.
    /// </summary>
    public Sprite GetInteractIcon()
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

    protected abstract bool IsUsed();

    public void PreInteractFeedback(float amountOfFeedback)
    {
        if (sfxInfo != null)
            if (sfxInfo.sfxOnPreInteract != null)
                sfxInfo.sfxOnPreInteract.PlaySound(transform);
    }

    protected abstract void OnInteractWithChest();

    /// <summary>
    /// The tween is skipped only when the chest is used and tweenIfUsed is false; the sound is
    /// sfxOnInteract if unused, sfxOnInteractUsed if used.
    /// </summary>
    [Button]
    private void FeedbackInteract(bool used)
    {
        // Covers instances where Reset never filled the tween target.
        if (transformToTween == null) transformToTween = this.transform;
        if (tweenInfo != null)
        {
            if (tweenIfUsed || !used)
                tweenInfo.Tween(transformToTween);
        }

        if (!used)
        {
            if (sfxInfo != null)
                if (sfxInfo.sfxOnInteract != null)
                    sfxInfo.sfxOnInteract.PlaySound(transform);
        }
        else
        {
            if (sfxInfo != null)
                if (sfxInfo.sfxOnInteractUsed != null)
                    sfxInfo.sfxOnInteractUsed.PlaySound(transform);
        }
    }

    /// <summary>
    /// Touch and untouch sounds play only while the chest is unused.
    /// </summary>
    public void TouchedFeedback()
    {
        if (IsUsed())
            return;

        if (sfxInfo != null)
            if (sfxInfo.sfxOnTouch != null)
                sfxInfo.sfxOnTouch.PlaySound(transform);
    }

    public void UntouchedFeedback()
    {
        if (IsUsed())
            return;

        if (sfxInfo != null)
            if (sfxInfo.sfxOnUntouch != null)
                sfxInfo.sfxOnUntouch.PlaySound(transform);
    }

    protected abstract void OnUseChest();
    Transform IInteractable.transform { get { return this.transform; } }
}
