/*
 * Collects the CallEventOutside state behaviours attached to an Animator and finds them by event
 * ID or event name. GrabStateEvents fills the array, either from the constructor or from a later
 * call. Every lookup treats a null array as empty. FindEventState(id, name) chooses the lookup
 * mode: a lone behaviour is returned whatever the keys are, and otherwise a non-empty name takes
 * precedence over the ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorEventsGetter {
    protected CallEventOutside[] stateEvents;

    public AnimatorEventsGetter() {}

    public AnimatorEventsGetter(Animator anim) {
        GrabStateEvents(anim);
    }

    public bool GrabStateEvents(Animator animator) {
        stateEvents = animator.GetBehaviours<CallEventOutside>();
        // Always reports success, so callers still need IsValid to learn whether any behaviours
        // were found.
        return true;
    }

    public bool IsValid() {
        return stateEvents != null && stateEvents.Length != 0;
    }

    public int Length {
        get {
            if(stateEvents == null) {
                return 0;
            }

            return stateEvents.Length;
        }
    }

    public CallEventOutside FindEventState(int id, string name) {
        // With exactly one behaviour, id and name are ignored, so a single-state animator needs no
        // keys.
        if(Length == 1) {
            return GetFirstEventState();
        } else if(name != string.Empty) {
            return FindEventState(name);
        } else {
            return FindEventState(id);
        }
    }


    public CallEventOutside FindEventState(string name) {
        if(stateEvents == null) {
            return null;
        }

        // Array.Find returns the first match, or null when nothing matches; FindEventsState yields
        // every match instead.
        return Array.Find(stateEvents, x => x.eventName == name);
    }

    public CallEventOutside FindEventState(int id) {
        if(stateEvents == null) {
            return null;
        }

        return Array.Find(stateEvents, x => x.eventID == id);
    }

    public CallEventOutside GetFirstEventState() {
        if(stateEvents == null) {
            return null;
        }

        return stateEvents[0];
    }

    public IEnumerable<CallEventOutside> FindEventsState(string name) {
        if(stateEvents == null) {
            yield break;
        }

        foreach(var evt in stateEvents) {
            if(evt.eventName == name) {
                yield return evt;
            }
        }       
    }

    public IEnumerable<CallEventOutside> FindEventsState(int id) {
        if(stateEvents == null) {
            yield break;
        }

        foreach(var evt in stateEvents) {
            if(evt.eventID == id) {
                yield return evt;
            }
        }             
    }
}
