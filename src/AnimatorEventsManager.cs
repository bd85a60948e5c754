using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorEventsManager : MonoBehaviour {
    public delegate void DelOnEvent();

    [System.Serializable]
    public class AnimatorStateAndEvent {
        public event DelOnEvent OnHappen;
        [Header("The event itself.")]
        public UnityEngine.Events.UnityEvent whatToHappen;
        private AnimatorStateEventHandler whatToHappenEncapsulated;
        public AnimatorStateEventHandler ContainerFunc { get { return whatToHappenEncapsulated; } }

        [Header("Which state will hold the event. (If there's only one state, leave default values)")]
        public int stateEventID = -1;
        public string stateEventName = string.Empty;

        public AnimatorStateAndEvent() {}

        public AnimatorStateAndEvent(int id, DelOnEvent whatToHappen) {
            stateEventID = id;
            this.OnHappen += whatToHappen;
        }

        public AnimatorStateAndEvent(string name, DelOnEvent whatToHappen) {
            stateEventName = name;
            this.OnHappen += whatToHappen;
        }

        public void Awake() {
            // The wrapper is built in Awake because the animator listener needs a fixed delegate,
            // so RemoveEventListener can match the one added.
            whatToHappenEncapsulated = (AnimatorStateEvent x) => {
                // Code-registered handlers replace the inspector UnityEvent; the two never run
                // together.
                if(OnHappen != null) {
                    OnHappen();
                } else {
                    whatToHappen.Invoke();
                }
            }; 
        }
    }

    public List<AnimatorStateAndEvent> functions;
    public Animator animator;
    AnimatorEventsGetter getter;
     
    void Reset() {
        if(animator == null) {
            animator = GetComponent<Animator>();
        }
    }

        //Also be very careful that this code only throws an event here, it's still is a MonoBehaviour function, and it's.. a callback to an event. You must remember
        //that if this thing goes wrong and you have a firecracker in there (like modifying the object that sent the message here, or THIS object in particular), there'll
        //be some behaviours that would not run until the next frame, and might be adding new events after this function is over!! So, be careful when changing this!

    protected virtual void Awake() { 
        getter = new AnimatorEventsGetter(animator);

        for(int i=0, count = functions.Count; i< count; i++) {
            var sae = functions[i];
            sae.Awake();
        }
    }

    protected virtual void OnEnable() {
        // Behaviours are fetched again on each enable, since the animator may have rebuilt them.
        if(getter.GrabStateEvents(animator)) {
            for(int i=0, count = functions.Count; i< count; i++) {
                var stateAndEvent = functions[i];            
                var evt = FindEventFor(stateAndEvent);

                if(evt != null) {
                    evt.AddEventListener(stateAndEvent.ContainerFunc);
                }
            }           
        }
    }

    protected virtual void OnDisable() {
        for(int i=0, count = functions.Count; i< count; i++) {
            var stateAndEvent = functions[i];
            var evt = FindEventFor(stateAndEvent);

            if(evt != null) {
                evt.RemoveEventListener(stateAndEvent.ContainerFunc);
            }
        }        
    }

    private CallEventOutside FindEventFor(AnimatorStateAndEvent stateAndFunction) {
        // Unlike AnimatorEventsGetter.FindEventState, the id is tried before the name here, and -1
        // means unset.
        if(getter.Length == 1) {
            return getter.GetFirstEventState();
        } else if(stateAndFunction.stateEventID != -1) {
            return getter.FindEventState(stateAndFunction.stateEventID);
        } else {
            return getter.FindEventState(stateAndFunction.stateEventName);
        }
    }
}
