/*
 * Pooled object whose play state is its GameObject's own active flag. Stop deactivates it and then
 * raises OnFinish, and MakeItReusable resets the referenced health container.
 */
using UnityEngine;

public class Reusable : MonoBehaviour, IReusable {
    public event IReusableEvent OnFinish;

    public HealthContainer healthToReviveWhenReusable;

    /// <summary>
    /// Editor reset fills the health reference from children.
    /// </summary>
    private void Reset() {
        healthToReviveWhenReusable = GetComponentInChildren<HealthContainer>();
    }

    Transform IReusable.transform {
        get {
            return transform;
        }
    }

    public bool IsPlaying() {
        return gameObject.activeSelf;
    }

    public void MakeItReusable() {
        healthToReviveWhenReusable.ResetState();
    }

    public void Play() {
        gameObject.SetActive(true);
    }

    public void Stop() {
        gameObject.SetActive(false);
        if (OnFinish != null)
            OnFinish();
    }
}
