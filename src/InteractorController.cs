/*
 * Tracks one current interactable from 2D trigger contacts on layers in interactMask. A new
 * contact replaces the previous one, which gets untouched feedback; the controller subscribes to
 * the new one's OnDisabled. Leaving its trigger, or disabling it, clears it, and
 * OnInteractableUpdated is raised on each change. Interact forwards to the current one and raises
 * OnInteract. A scene load just drops the reference.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InteractorController : MonoBehaviour
{
    public LayerMask interactMask;
    private IInteractable _currentInteractable;
    public delegate void DelPlayerInteractEvent(IInteractable interactable);

    public event PlayerController.DelPlayerControllerEvent OnInteractableUpdated;
    public event InteractorController.DelPlayerInteractEvent OnInteract;

    private void Awake()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Ignores notices from other interactables; Equals(null) also catches a destroyed Unity object
    /// behind the interface, which plain != null misses.
    /// </summary>
    private void OnInteractableDisabled(IInteractable interactable)
    {
        if (interactable == null || interactable.Equals(null) || interactable != _currentInteractable)
            return;

        _currentInteractable.OnDisabled -= OnInteractableDisabled;
        _currentInteractable = null;
        if (OnInteractableUpdated != null)
            OnInteractableUpdated();
    }

    public IInteractable GetInteractable()
    {
        return _currentInteractable;
    }

    /// <summary>
    /// Ready means present, not destroyed and accepting interaction.
    /// </summary>
    public bool HasInteractableReady()
    {
        return _currentInteractable != null && !_currentInteractable.Equals(null) && _currentInteractable.CanInteract();
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (interactMask.Contains(col.gameObject.layer))
        {
            // Searches the collider's object and its parents.
            IInteractable interactable = col.gameObject.GetComponentInParent<IInteractable>();
            if (interactable != null)
            {
                if (_currentInteractable != null)
                    RemoveInteractable();

                _currentInteractable = interactable;
                _currentInteractable.OnDisabled += OnInteractableDisabled;

                if (_currentInteractable != null)
                    _currentInteractable.TouchedFeedback();

                if (OnInteractableUpdated != null)
                    OnInteractableUpdated();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        // Exits are ignored while this object is inactive, so the current interactable is kept.
        if (!this.gameObject.activeInHierarchy) return;

        if (interactMask.Contains(col.gameObject.layer) && _currentInteractable != null && _currentInteractable == col.gameObject.GetComponentInParent<IInteractable>())
        {
            RemoveInteractable();

            if (OnInteractableUpdated != null)
                OnInteractableUpdated();
        }
    }

    /// <summary>
    /// Requires a current interactable; it is saved first because the call may clear
    /// _currentInteractable, and OnInteract must still get it.
    /// </summary>
    public void Interact(PlayerController player)
    {
        IInteractable interacted = _currentInteractable;
        _currentInteractable.Interact(player);

        if (OnInteract != null)
            OnInteract(interacted);
    }

    public void InteractAnimationEnded()
    {
        if (_currentInteractable != null && !_currentInteractable.Equals(null))
            _currentInteractable.InteractAnimationCallback();
    }

    /// <summary>
    /// No untouched feedback or unsubscribe here; the reference is just cleared.
    /// </summary>
    private void OnSceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        _currentInteractable = null;
    }

    /// <summary>
    /// Does not raise OnInteractableUpdated; callers do that themselves.
    /// </summary>
    public void RemoveInteractable()
    {
        if (_currentInteractable != null)
        {
            _currentInteractable.UntouchedFeedback();
            _currentInteractable.OnDisabled -= OnInteractableDisabled;
            _currentInteractable = null;
        }
    }
}
