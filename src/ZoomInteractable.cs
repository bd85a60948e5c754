/*
 * Interactable whose interaction fires onInteract, then runs InteractAnimationCallback during a
 * dramatic zoom.
 */
using UnityEngine;

[RequireComponent(typeof(DramaticZoomController))]
public class ZoomInteractable : Interactable {

    private DramaticZoomController _zoom;

    protected virtual void Awake()
    {
        _zoom = GetComponent<DramaticZoomController>();
    }

    public override void Interact(PlayerController player)
    {
        base.Interact(player);

        _zoom.DoFunctionDuringZoom(InteractAnimationCallback);
    }
}
