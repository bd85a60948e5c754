using UnityEngine;

/// <summary>
/// This <see cref="CallEventOutside"/> calls the action OnExit only.
/// </summary>
public class CallEventOnExitBehaviour : CallEventOutside {

    /// <summary>
    /// Fires each time the animator leaves the state this behaviour is attached to.
    /// </summary>
    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        CallEvent (AnimatorStateEvent.OnExit);
    }
}
