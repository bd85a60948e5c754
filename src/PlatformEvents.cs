/*
 * Relays the sibling Platform's step-in, step-out and being-destroyed events to inspector
 * UnityEvents, dropping the Platformer argument. Subscriptions follow the enabled state, so a
 * disabled component raises nothing.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Platform))]
public class PlatformEvents : MonoBehaviour {

    Platform plat;
    public UnityEvent OnStepIn;
    public UnityEvent OnStepOut;
    public UnityEvent OnDestroyed;

    void Awake()
    {
        // Awake runs before OnEnable, so plat is set when the handlers are attached, and
        // RequireComponent guarantees a Platform is there.
        plat = GetComponent<Platform>();
    }

    void OnEnable()
    {
        plat.OnJustSteppedIn += OnJustSteppedIn;
        plat.OnJustSteppedOut += OnJustSteppedOut;
        plat.OnPlatformBeingDestroyed += OnPlatformBeingDestroyed;
    }

    void OnDisable()
    {
        plat.OnJustSteppedIn -= OnJustSteppedIn;
        plat.OnJustSteppedOut -= OnJustSteppedOut;
        plat.OnPlatformBeingDestroyed -= OnPlatformBeingDestroyed;
    }

    void OnPlatformBeingDestroyed()
    {
        OnDestroyed.Invoke();
    }

	void OnJustSteppedOut (Platformer platformer) {
        OnStepOut.Invoke();
    }

    void OnJustSteppedIn(Platformer platformer)
    {
        OnStepIn.Invoke();
    }
}
