/*
 * Lets code listen for entering or leaving named animator states through one behaviour. Listeners
 * are kept per state short-name hash. On enter and exit, the current state's short-name hash
 * selects the listeners to invoke with OnEnter or OnExit. A state's list is dropped once its last
 * listener is removed.
 */
using System.Collections.Generic;

using UnityEngine;

public class CheckStateBehaviour : StateMachineBehaviour {

    Dictionary<int, List<AnimatorStateEventHandler>> eventHandlers = new Dictionary<int, List<AnimatorStateEventHandler>>();

    public void AddEventListener(string stateName, AnimatorStateEventHandler handler) {
        // Matching uses the short name hash, so pass "Idle" rather than "Base Layer.Idle".
        int nameHash = Animator.StringToHash(stateName);
        if ( ! eventHandlers.ContainsKey(nameHash)) {
            eventHandlers[nameHash] = new List<AnimatorStateEventHandler>(1);
        }
        eventHandlers[nameHash].Add(handler);
    }
    public void RemoveEventListener(string stateName, AnimatorStateEventHandler handler) {
        int nameHash = Animator.StringToHash(stateName);
        if ( !eventHandlers.ContainsKey(nameHash)) return;
        eventHandlers[nameHash].Remove(handler);

        if (eventHandlers[nameHash].Count == 0) eventHandlers.Remove(nameHash);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (eventHandlers.ContainsKey(stateInfo.shortNameHash)) {
            // Iterating over a copy lets a handler add or remove listeners during the callback
            // without breaking the enumeration.
            foreach (var h in eventHandlers[stateInfo.shortNameHash].ToArray()) {
                h.Invoke(AnimatorStateEvent.OnEnter);
            }
        }
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (eventHandlers.ContainsKey(stateInfo.shortNameHash)) {
            foreach (var h in eventHandlers[stateInfo.shortNameHash].ToArray()) {
                h.Invoke(AnimatorStateEvent.OnExit);
            }
        }
    }
}
