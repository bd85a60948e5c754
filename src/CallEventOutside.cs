/*
 * Base for animator state behaviours that report state events to registered listeners; subclasses
 * decide when to call CallEvent. eventID and eventName are not read here.
 */
using UnityEngine;

public abstract class CallEventOutside : StateMachineBehaviour {
    public int eventID;

    [Header ("You can search for this event using these values.")]
    public string eventName = string.Empty;

    protected event AnimatorStateEventHandler OnAnimatorStateEvent;

    public void AddEventListener (AnimatorStateEventHandler handler) {
        OnAnimatorStateEvent += handler;
    }

    public void RemoveEventListener (AnimatorStateEventHandler handler) {
        OnAnimatorStateEvent -= handler;
    }

    protected void CallEvent (AnimatorStateEvent evt) {
        // With no listeners the event is null, so the check skips the call.
        if (OnAnimatorStateEvent != null) OnAnimatorStateEvent.Invoke(evt);
    }
}
