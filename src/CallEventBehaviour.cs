using UnityEngine;

/// <summary>
/// This <see cref="CallEventOutside"/> calls the action OnEnter only.
/// </summary>
public class CallEventBehaviour : CallEventOutside {

    /// <summary>
    /// Fires each time the animator enters the state this behaviour is attached to.
    /// </summary>
    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        CallEvent (AnimatorStateEvent.OnEnter);
    }
}
