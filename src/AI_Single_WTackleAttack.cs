/*
 * Makes a Walker lunge at a set ground speed. OnEnable swaps in lungeVelocity, picks a direction
 * and halts the walker. After lungeDelay, Update starts the lunge once the walker has stopped
 * moving, with animator, effects and sound. When the lunge time runs out, or the linked
 * HealthChanger reports a hit, it stops the walker and calls Deactivate. OnDisable puts the saved
 * ground speed back.
 */
using UnityEngine;

[RequireComponent(typeof(Walker))]
public class AI_Single_WTackleAttack : AI_SingleMove {
    #region Gameplay Variables
    Walker control;
    [Header("Gameplay values")]
    public float lungeDelay;
    public float lungeVelocity;
    public float lungeDuration;
    public Direction directionChoose;
    public enum Direction { Keep_same, Towards_target };
    public HealthChanger stopIfHit;
    Walker.Movement oldMovement;
    Walker.Movement movement;
    /// <summary>
    /// Starts at -1; OnDisable restores the speed only when it is positive.
    /// </summary>
    float oldVelocity = -1;
    float delayCount;
    float lungeCount;
    bool didAttack;
    #endregion

    #region Feedback Variables
    [Header("Feedback")] 
    public Animator animator;
    public string startBool = "Start";
    int startBoolID;
    public string lungeBool = "Attack";
    int lungeBoolID;
    public InstantiatePrefabsHelper vfxsOnAttack;
    public Transform whereToInstantiateVfxOnAttack;
    public SoundEffect sfxOnAttack;

    private void Reset() {
        if (whereToInstantiateVfxOnAttack == null)
            whereToInstantiateVfxOnAttack = transform;
    }
    #endregion

    #region Monobehaviour Events
    protected override void Awake() {
        control = GetComponent<Walker>();
        startBoolID = Animator.StringToHash(startBool);
        lungeBoolID = Animator.StringToHash(lungeBool);
        base.Awake();
    }

    public void OnEnable() {
        // Subscribed here and removed in OnDisable, so a hit ends the lunge only while this move
        // is enabled.
        if (stopIfHit != null) 
            stopIfHit.OnHit += Stop;

        if (animator != null)
            animator.SetBool(startBoolID, true);

        oldVelocity = control.groundSpeed;
        oldMovement = control.movingState;
        control.groundSpeed = lungeVelocity;
        movement = ChooseDirection();
        control.SetMovement(movement);
        // The chosen direction is kept in movement for the lunge, while the walker itself waits
        // halted.
        control.SetMovement(Walker.Movement.STOP);

        didAttack = false;
        delayCount = lungeDelay;
        lungeCount = lungeDuration;
    }
    public void OnDisable() {
        if (stopIfHit != null)
            stopIfHit.OnHit -= Stop;

        if (animator != null)
            animator.SetBool(startBoolID, false);

        if (oldVelocity > 0)
            control.groundSpeed = oldVelocity;
    }
    #endregion
    #region Direction Methods
    Walker.Movement ChooseDirection() {
        switch (directionChoose) {
            case Direction.Keep_same: return oldMovement;
        }
        // towards is default
        Vector3 distanceTargetTransformVector = target.position - transform.position;
        if (Vector3.Angle(transform.right, distanceTargetTransformVector) > 90) {
            return Walker.Movement.LEFT;
        }
        return Walker.Movement.RIGHT;
    }
    #endregion

    public void Update() {
        if (delayCount > 0) {
            delayCount -= Time.deltaTime;
            return;
        }

        // Waits for the walker to stand still; didAttack makes the lunge start only once.
        if (!control.IsMoving() && !didAttack) {
            didAttack = true;

            if (animator != null)
                animator.SetBool(lungeBoolID, true);
            if (vfxsOnAttack != null)
                vfxsOnAttack.Instantiate(whereToInstantiateVfxOnAttack);
            if (sfxOnAttack != null)
                sfxOnAttack.PlaySound(whereToInstantiateVfxOnAttack);
            control.SetMovement(movement);
        }

        // lungeCount runs from the end of the delay, not from the lunge start, so time spent
        // waiting for the walker to stop shortens the lunge. With lungeDuration 0.3, the walker is
        // stopped about 0.3 s after the delay ends.
        if (lungeCount > 0)
            lungeCount -= Time.deltaTime;
        else {
            if (animator != null)
                animator.SetBool(lungeBoolID, false);

            control.SetMovement(Walker.Movement.STOP);
            Deactivate();
        }
    }

    void Stop(HealthChanger damager, IHealthContainer damaged) {
        control.SetMovement(Walker.Movement.STOP);
        Deactivate();
    }

}
