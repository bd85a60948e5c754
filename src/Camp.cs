/*
 * A teleport point that acts as a camp. Its Switchable shows whether the current room is the base
 * camp, tracked through GameManager's OnBaseCampChange event, which is subscribed in OnEnable and
 * removed in OnDisable. Interacting opens the camp menu. Touch feedback plays screen effects and
 * an audio snapshot, and untouching reverses them. Spawning here sits the player down, and once
 * the player has appeared their status is restored.
 */
using UnityEngine;
using Dandara.Audio;

[RequireComponent(typeof(Switchable))]
public class Camp : TeleportPoint, IInteractable, IInteractableWithFeedback
{
    [Header("Camp")]
    public ScreenFXController fxController;
    public SnapshotChanger campSnapshots;

    [TranslationID]
    public string onFlagRisenID;

    private Switchable _switchable;

    public event DelInteractableEvent OnDisabled;

    public void OnBaseCampChanged()
    {
        CheckBaseCamp(false);
    }

    /// <summary>
    /// With immediate true the state is set directly, which OnEnable uses. Otherwise SwitchTo is
    /// called, and if this room is now the base camp a translated "Flag risen" text is shown, with
    /// that text as the fallback.
    /// </summary>
    private void CheckBaseCamp(bool immediate = false)
    {
        if (immediate)
        {
            _switchable.SetState(PersistentSingleton<GameManager>.instance.IsInBaseCampRoom());
        }
        else
        {
            _switchable.SwitchTo(PersistentSingleton<GameManager>.instance.IsInBaseCampRoom());
        }

        if (!immediate && PersistentSingleton<GameManager>.instance.IsInBaseCampRoom())
        {
            PersistentSingleton<HUDManager>.instance.ShowSmallText(Translate.Get(onFlagRisenID, "Flag risen"));
        }
    }

    public void OnEnable()
    {
        _switchable = GetComponent<Switchable>();
        PersistentSingleton<GameManager>.instance.OnBaseCampChange += OnBaseCampChanged;
        CheckBaseCamp(true);
    }

    public void OnDisable()
    {
        // Skips unsubscribing when the GameManager instance is null, then still raises OnDisabled
        // with this camp.
        if (PersistentSingleton<GameManager>.instance != null)
        {
            PersistentSingleton<GameManager>.instance.OnBaseCampChange -= OnBaseCampChanged;
        }
        if (OnDisabled != null)
        {
            OnDisabled(this);
        }
    }

    public void Interact(PlayerController player){
        PersistentSingleton<CampMenuManager>.instance.TurnOn();
    }

    public void InteractAnimationCallback(){
    }

    public void PreInteractFeedback(float amountOfFeedback){
    }

    /// <summary>
    /// Each effect is optional, and unassigned ones are skipped.
    /// </summary>
    public void TouchedFeedback(){
        if(fxController)
            fxController.Do();
        if(campSnapshots)
            campSnapshots.TurnOn();
    }

    public void UntouchedFeedback(){
        if(fxController)
            fxController.DoInversed();
        if(campSnapshots)
            campSnapshots.TurnOff();
    }

    public override void JustSpawnedPlayer()
    {
        base.JustSpawnedPlayer();
        PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
        if (player)
        {
            player.RestoreStatus();
        }
    }

    public override void Spawn(Platformer platformer)
    {
        base.Spawn(platformer);
        PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
        if (player != null)
        {
            player.feedback.SetPose(IInteractFeedbackStyle.SitDown);
        }
    }

	public Sprite GetInteractIcon()
	{
		HUDManager hudmanager = PersistentSingleton<HUDManager>.instance;
		// Returns null when no HUDManager instance exists.
		if (hudmanager != null) return hudmanager.GetInteractIcon(HUDManager.InteractIconID.Save);
		return null;
	}

    Transform IInteractable.transform
    {
        get
        {
            return transform;
        }
    }

    public bool CanInteract(){ return true; }

    public IInteractFeedbackStyle HowToInteractWith(){
        return IInteractFeedbackStyle.SitDown;
    }
}
