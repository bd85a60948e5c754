using UnityEngine;

public class JointEvent : MonoBehaviour {

    private IEvent evnt;

    /**
     * Assinar evento de onde? deixe em branco se for no mesmo objeto que este componente
     */
    public GameObject eventOrigin;

    public UnityEngine.Events.UnityEvent theEvent;

    void Reset() {
        eventOrigin = gameObject;
    }

    void Awake() {
        if (eventOrigin == null) {
            eventOrigin = gameObject;
        }
        // The event source is read once in Awake. Changing eventOrigin later has no effect.
        evnt = eventOrigin.GetComponent<IEvent> ();
    }

    void OnEnable() {
        // Subscribing in OnEnable and unsubscribing in OnDisable stops a disabled object from
        // relaying events.
        evnt.OnEventInvoked += OnEventInvoked;
    }

    void OnDisable() {
        evnt.OnEventInvoked -= OnEventInvoked;
    }

    /************************/
    void OnEventInvoked() {
        theEvent.Invoke();
    }
}
