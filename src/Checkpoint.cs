/*
 * Teleport point whose Switchable reflects whether the current room is the base camp, updated on
 * GameManager's OnBaseCampChange. Interacting makes this room the base camp. CanInteract returns
 * false while it already is, so the checkpoint can be used again only after the base camp moves
 * elsewhere. After a player spawns here, their status is restored.
 */
using UnityEngine;

[RequireComponent(typeof(Switchable))]
[RequireComponent(typeof(Collider2D))]
public class Checkpoint : TeleportPoint, IInteractable
{
    [Header("Checkpoint")]
    [TranslationID]
    public string onFlagRisenID;

    private Switchable _switchable;

    public event DelInteractableEvent OnDisabled;

    /// <summary>
    /// The "Flag risen" text is shown here after the switch, using that text as the fallback
    /// translation.
    /// </summary>
    public void OnBaseCampChanged()
    {
        CheckBaseCamp(false);
        if(PersistentSingleton<GameManager>.instance.IsInBaseCampRoom())
        {
            PersistentSingleton<HUDManager>.instance.ShowSmallText(Translate.Get(onFlagRisenID, "Flag risen"));
        }
    }

    /// <summary>
    /// immediate true calls SetState, which OnEnable uses. False calls SwitchTo.
    /// </summary>
    private void CheckBaseCamp(bool immediate)
    {
        if (!immediate)
        {
            _switchable.SwitchTo(PersistentSingleton<GameManager>.instance.IsInBaseCampRoom());
        }
        else
        {
            _switchable.SetState(PersistentSingleton<GameManager>.instance.IsInBaseCampRoom());
        }
    }

    public void OnEnable()
    {
        _switchable = GetComponent<Switchable>();
        PersistentSingleton<GameManager>.instance.OnBaseCampChange += OnBaseCampChanged;
        CheckBaseCamp(true);
    }

    /// <summary>
    /// Skips unsubscribing when the GameManager instance is null, then raises OnDisabled with this
    /// checkpoint.
    /// </summary>
    public void OnDisable()
    {
        if(PersistentSingleton<GameManager>.instance != null)
        {
            PersistentSingleton<GameManager>.instance.OnBaseCampChange -= OnBaseCampChanged;
        }
        if (OnDisabled != null)
        {
            OnDisabled(this);
        }
    }

    public void Interact(PlayerController player){
        PersistentSingleton<GameManager>.instance.SetBaseCampRoom();
    }

    public void InteractAnimationCallback(){
    }

    public void PreInteractFeedback(float amountOfFeedback){
    }

    public void TouchedFeedback(){
    }

    public void UntouchedFeedback(){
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

	public Sprite GetInteractIcon()
	{
		HUDManager hudmanager = PersistentSingleton<HUDManager>.instance;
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

    public bool CanInteract(){
        return !PersistentSingleton<GameManager>.instance.IsInBaseCampRoom();
    }
}
