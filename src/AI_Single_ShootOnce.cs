/*
 * Fires one projectile from a Gun at the target after a delay, then waits again and calls
 * Deactivate. OnEnable resets the timers and aims the gun at the target's HealthContainer position
 * when one exists, or else at its transform. It can also point a linked Walker toward the target
 * or keep its old direction. Update counts beforeDelay down, shoots once, then counts afterDelay
 * down.
 */
using UnityEngine;

public class AI_Single_ShootOnce : AI_SingleMove {
    #region Gameplay Variables
    [Header("Gameplay values")]
    public float beforeDelay;
    public float afterDelay;
    public Projectile projectilePrefab;
    public Gun gun;
    HealthContainer targetContainer;
    [Header("For direction")]
    public Walker walkerControl;
    public Direction directWalkerMode;
    public enum Direction { Keep_same, Towards_target };
    Walker.Movement oldDirection;
    float beforeCount;
    float afterCount;
    bool didAttack;
    #endregion

    #region Feedback Variables
    [Header("Feedback")]
    public Animator animator;
    public string startBool = "Start";
    int startBoolID;
    public string attackTrigger = "Attack";
    int attackTriggerID;
    public SoundEffect sfxOnAttack;
    #endregion

    protected override void Awake() {
        startBoolID = Animator.StringToHash(startBool);
        attackTriggerID = Animator.StringToHash(attackTrigger);
        base.Awake();
    }
    #region Monobehaviour Events
    public void OnEnable() {
        didAttack = false;
        if (animator != null)
            animator.SetBool(startBoolID, true);

        if (walkerControl != null) {
            oldDirection = walkerControl.movingState;
            Walker.Movement toMove = ChooseDirection();
            // The chosen direction is applied and then STOP, so the walker's last state is STOP.
            walkerControl.SetMovement(toMove);
            walkerControl.SetMovement(Walker.Movement.STOP);
        }

        beforeCount = beforeDelay;
        afterCount = afterDelay;
        // Aim is set once here, so a target that moves during beforeDelay is shot at where it
        // stood at enable.
        HealthContainer toAim = target.GetComponent<HealthContainer>();
        if (toAim != null)
            gun.SetAim(toAim.GetTargetPosition());
        else
            gun.SetAim(target.position);

    }
    public void OnDisable() {
        if (animator != null)
            animator.SetBool(startBoolID, false);
    }
    #endregion

    #region Direction Methods
    Walker.Movement ChooseDirection() {
        switch (directWalkerMode) {
            case Direction.Keep_same: return oldDirection;
        }
        // run towards is default
        Vector3 distanceTargetTransformVector = target.position - transform.position;
        // More than 90 degrees from transform.right means the target lies behind along that axis,
        // so the result is LEFT.
        if (Vector3.Angle(transform.right, distanceTargetTransformVector) > 90) {
            return Walker.Movement.LEFT;
        }
        return Walker.Movement.RIGHT;
    }
    #endregion
        
	public void Update() {
        if (beforeCount > 0) {
            beforeCount -= Time.deltaTime;
            return;
        }

        if (!didAttack) Shoot();

        // With afterDelay 0, the count drops below zero one frame after the shot, and Deactivate
        // runs on the next frame.
        if (afterCount >= 0) {
            afterCount -= Time.deltaTime;
        }
        else {
            Deactivate();
        }
    }
    public void Shoot() {
        // Without a target, didAttack stays false, so Update retries the shot each frame.
        if (target == null) return;
        didAttack = true;
        gun.Shoot(projectilePrefab);

        if (sfxOnAttack != null)
            sfxOnAttack.PlaySound(transform);

        if (animator != null) {
            animator.SetTrigger(attackTriggerID);
            animator.SetBool(startBoolID, false);
        }
    }
}
