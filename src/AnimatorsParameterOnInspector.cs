/*
 * Extends the inspector event player so each event is also applied to extra animators. Awake
 * replaces moreAnimators with every Animator found under useAllChildrenAnimators when that is set.
 * That search includes the object itself, so the base animator may be listed too and receive each
 * value twice.
 */
using UnityEngine;

public class AnimatorsParameterOnInspector : AnimatorParameterOnInspector {
    [Header ("Multiple")]
    public GameObject useAllChildrenAnimators;
    public Animator[] moreAnimators;

    protected override void Awake () {
        base.Awake ();
        if (useAllChildrenAnimators != null) moreAnimators = useAllChildrenAnimators.GetComponentsInChildren<Animator> ();
    }

    protected override void ExecuteEvent (FeedbackEvent[] events, int which) {
        base.ExecuteEvent (events, which);
        // The range check is repeated because the base returns silently. This loop runs even when
        // the base animator is null.
        if (moreAnimators != null && which >= 0 && which < events.Length) {
            foreach (Animator anim in moreAnimators) {
                events[which].SetValue (anim);
            }
        }
    }
    protected override void ExecuteAllEvents (FeedbackEvent[] events) {
        base.ExecuteAllEvents (events);
        if (moreAnimators != null) {
            foreach (FeedbackEvent feedbackEvent in events) {
                foreach (Animator anim in moreAnimators) {
                    feedbackEvent.SetValue (anim);
                }
            }
        }
    }

}
