/*
 * Holds inspector-configured animator parameter assignments, one array per parameter type, and
 * applies them to an Animator on request. Awake resolves the animator, falling back to one on the
 * same object, and hashes every event's name, so events must not be applied before Awake. Single
 * events run by index through ExecuteEvent. ExecuteAll applies every array in the order ints,
 * bools, triggers, floats. Both executors are virtual so that subclasses can send the same events
 * to more animators.
 */
using UnityEngine;

public class AnimatorParameterOnInspector : MonoBehaviour {

    public Animator animator;

    public IntFeedbackEvent[] intEvents;
    public FloatFeedbackEvent[] floatEvents;
    public TriggerFeedbackEvent[] triggerEvents;
    public BoolFeedbackEvent[] boolEvents;

    protected virtual void Awake () {
        if (animator == null) animator = GetComponent<Animator> ();

        foreach (IntFeedbackEvent t in intEvents) {
            t.SetHash ();
        }
        foreach (FloatFeedbackEvent t in floatEvents) {
            t.SetHash ();
        }
        foreach (TriggerFeedbackEvent t in triggerEvents) {
            t.SetHash ();
        }
        foreach (BoolFeedbackEvent t in boolEvents) {
            t.SetHash ();
        }

    }

    /// <summary>
    /// Out-of-range indexes, negatives included, do nothing; with 3 events, an index of 3 or -1 is
    /// ignored. A missing animator also makes this a no-op.
    /// </summary>
    protected virtual void ExecuteEvent (FeedbackEvent[] events, int which) {
        if (which >= events.Length || which < 0) return;

        if (animator != null) events[which].SetValue (animator);
    }
    protected virtual void ExecuteAllEvents (FeedbackEvent[] events) {
        if (animator != null) {
            foreach (FeedbackEvent t in events) {
                t.SetValue (animator);
            }
        }
    }

    public void ExecuteIntEvent (int which) {
        ExecuteEvent (intEvents, which);
    }
    public void ExecuteBoolEvent (int which) {
        ExecuteEvent (boolEvents, which);
    }
    public void ExecuteTriggerEvent (int which) {
        ExecuteEvent (triggerEvents, which);
    }
    public void ExecuteFloatEvent (int which) {
        ExecuteEvent (floatEvents, which);
    }

    [Button]
    public void ExecuteAll () {
        ExecuteAllEvents (intEvents);
        ExecuteAllEvents (boolEvents);
        ExecuteAllEvents (triggerEvents);
        ExecuteAllEvents (floatEvents);
    }

    /// <summary>
    /// This is one named parameter assignment; each subclass supplies the value and the Animator
    /// setter to call with the cached hash.
    /// </summary>
    [System.Serializable]
    public abstract class FeedbackEvent {
        public string parameterName;
        public abstract void SetValue (Animator anim);
        /// <summary>
        /// This is computed from parameterName by SetHash, which must run before SetValue for the
        /// right parameter to be hit.
        /// </summary>
        protected int hash;
        public void SetHash () {
            hash = Animator.StringToHash (parameterName);
        }
    }

    [System.Serializable]
    public class TriggerFeedbackEvent : FeedbackEvent {
        public override void SetValue (Animator anim) {
            anim.SetTrigger (hash);
        }
    }
    [System.Serializable]
    public class BoolFeedbackEvent : FeedbackEvent {
        public bool value;
        public override void SetValue (Animator anim) {
            anim.SetBool (hash, value);
        }
    }
    [System.Serializable]
    public class IntFeedbackEvent : FeedbackEvent {
        public int value;
        public override void SetValue (Animator anim) {
            anim.SetInteger (hash, value);
        }
    }
    [System.Serializable]
    public class FloatFeedbackEvent : FeedbackEvent {
        public float value;
        public override void SetValue (Animator anim) {
            anim.SetFloat (hash, value);
        }
    }
}
