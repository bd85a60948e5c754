/*
 * Gives the back-and-forth walker an attack: when distanceChecker reports a target in its bounds,
 * the attack is activated and the walker may be stopped. Activation disables this component, so
 * enabling it again, as AI_SingleMove.Deactivate does, restores the saved movement and
 * resubscribes.
 */
using UnityEngine;
public class AIW_BackNForth_Attacker : AIW_BackNForth {
    public CheckBounds distanceChecker;
    public AI_SingleMove attack;
    public bool keepAttackingWhileDetected;
    public bool stopWalker;
    public SoundEffect sfxOnDetect;

    /// <summary>
    /// FALL marks that no movement has been saved yet.
    /// </summary>
    private Walker.Movement oldState = Walker.Movement.FALL;

    protected override void OnEnable () {
        if (stopWalker && oldState != Walker.Movement.FALL) {
            walker.SetMovement (oldState);
        }

        base.OnEnable ();
        distanceChecker.OnInsideBounds += Attack;
        // Resumes attacking at once if the target is still in range.
        if (keepAttackingWhileDetected && distanceChecker.InBounds) {
            Attack ();
        }
    }
    protected override void OnDisable () {
        base.OnDisable ();
        distanceChecker.OnInsideBounds -= Attack;
    }
    protected virtual void Attack () {
        sfxOnDetect.PlaySound (transform);
        // Saved before the attack starts, as the attack may already move or stop the walker.
        Walker.Movement movement = walker.movingState;
        if (attack != null) {
            attack.Activate (this, distanceChecker.Target);
        }
        if (stopWalker) {
            oldState = movement;
            walker.SetMovement (Walker.Movement.STOP);
        }
    }
}
