using UnityEngine;

[RequireComponent(typeof(DramaticZoomController))]
public class ZoomAndFunctionChest : ChestInteractable {

    private DramaticZoomController zoomInto;
    [Header("The function")]
    public UnityEngine.Events.UnityEvent toDo;
    public SoundEffect sfx_onOpenChest;
    public StoryEvent savingStoryEvent;

    private Powerup _powerup;

    protected virtual void Awake()
    {
        zoomInto = GetComponentInChildren<DramaticZoomController>();
        // Needs a PowerupManager instance at Awake.
        _powerup = PersistentSingleton<PowerupManager>.instance.GetPowerup(savingStoryEvent);
    }

    protected override void OnInteractWithChest()
    {
        PersistentSingleton<PowerupManager>.instance.TryUnlockCustomShow(_powerup, GetUniqueID(), zoomInto, OnUseChest);
    }

    protected virtual void UseInteractable()
    {
        // Goes through the base callback, which runs OnUseChest and may update the animator.
        InteractAnimationCallback();
    }

    protected override bool IsUsed()
    {
        // With no matching powerup the chest never counts as used.
        return (_powerup != null) ? !_powerup.CanUnlock(GetUniqueID()) : false;
    }

    protected override void OnUseChest()
    {
        toDo.Invoke();
        sfx_onOpenChest.PlaySound(transform);
    }
}
