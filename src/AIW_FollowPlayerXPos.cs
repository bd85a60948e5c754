/*
 * Drives a Walker along its right axis toward the object tagged followTag. It accelerates
 * gradually, brakes when the target is behind, and rests once speed reaches zero. Update chooses
 * between resting and accelerating, AccelerateTo changes speed and direction, and the Puff methods
 * play side effects at starts, turns and rests.
 */
using UnityEngine;
public class AIW_FollowPlayerXPos : AI_Walker {
    public string followTag = "Player";

    [Header ("Gameplay")]
    public float maxVelocity = 5;
    public float accelerationVelocity = 1;
    public float deaccelerationVelocity = 0.5f;
    public float timeInVelocity0 = 0.5f;

    private Transform toFollow;
    private float timeCount;
    private float puffTimeCount;
    private float accelerationPuffTimeCount;

    [Header ("Feedback")]
    public VFX puffVfx;
    public VFXSystem rightFeedback;
    public VFXSystem leftFeedback;
    private bool hasFeedback;

    protected override void Awake () {
        base.Awake ();
        // With no tagged object found, the agent disables itself.
        GameObject go = GameObject.FindGameObjectWithTag (followTag);
        toFollow = go != null ? go.transform : null;

        if (toFollow == null) {
            Debug.LogWarning ("Couldn't find " + followTag + " tag.");
            enabled = false;
        }

        // Puff effects play only when all three references are set.
        if (puffVfx == null || rightFeedback == null || leftFeedback == null) {
            hasFeedback = false;
        } else {
            hasFeedback = true;
        }
    }
    protected override void OnEnable () {
        base.OnEnable ();

        // Each enable starts from rest.
        walker.groundSpeed = 0;
        timeCount = 0;
        puffTimeCount = 0;
    }

    public void Update () {
        float currentVelocity = walker.groundSpeed;

        // At zero speed the walker rests for timeInVelocity0 seconds, puffing both sides about
        // every 0.5 s. With 1.2, puffs fire as the count drops below 1.2, 0.7 and 0.2.
        if (currentVelocity == 0) {
            SetWalkerMovement (Walker.Movement.STOP);
            if (timeCount > 0) {
                timeCount -= Time.deltaTime;
                if (timeCount < puffTimeCount) {
                    puffTimeCount -= 0.5f;
                    PuffBoth ();
                }

                return;
            }
        }

        // Refilled on every moving frame, so each stop gets a full rest.
        timeCount = timeInVelocity0;
        puffTimeCount = timeInVelocity0;
        float distance = GetDistanceInAxis (toFollow, transform.right);

        // A distance of exactly 0 counts as left.
        if (distance > 0) {
            AccelerateTo (Walker.Movement.RIGHT);
        } else {
            AccelerateTo (Walker.Movement.LEFT);
        }
    }

    /// <summary>
    /// Puffs the trailing side every 0.2 s. While the walker still moves the other way, it brakes
    /// by deaccelerationVelocity per second and then clamps to 0, leaving the turn to Update's
    /// rest. Otherwise it speeds up, e.g. 1 per second reaches maxVelocity 5 in about 5 s.
    /// </summary>
    public void AccelerateTo (Walker.Movement sideToGo) {
        accelerationPuffTimeCount -= Time.deltaTime;

        if (accelerationPuffTimeCount < 0) {
            if (sideToGo == Walker.Movement.RIGHT) {
                PuffLeft ();
            } else if (sideToGo == Walker.Movement.LEFT) {
                PuffRight ();
            }
            accelerationPuffTimeCount = 0.2f;
        }

        if (walker.movingState != Walker.Movement.STOP && walker.movingState != sideToGo) {
            if (walker.groundSpeed > 0) {
                walker.groundSpeed -= deaccelerationVelocity * Time.deltaTime;
            } else {
                walker.groundSpeed = 0;
            }
        } else {
            SetWalkerMovement (sideToGo);
            if (walker.movingState == sideToGo) {
                if (walker.groundSpeed < maxVelocity) {
                    walker.groundSpeed += accelerationVelocity * Time.deltaTime;
                } else {
                    walker.groundSpeed = maxVelocity;
                }
            }
        }
    }

    /// <summary>
    /// Puffs the trailing side only on a real direction change.
    /// </summary>
    protected override void SetWalkerMovement (Walker.Movement movement) {
        if (walker.movingState != movement) {
            if (movement == Walker.Movement.RIGHT) {
                PuffLeft ();
            } else if (movement == Walker.Movement.LEFT) {
                PuffRight ();
            }
        }
        base.SetWalkerMovement (movement);
    }

    public void PuffRight () {
        if (hasFeedback) {
            rightFeedback.Play ();
        }
    }

    public void PuffLeft () {
        if (hasFeedback) {
            leftFeedback.Play ();
        }
    }

    public void PuffBoth () {
        PuffRight ();
        PuffLeft ();
    }
}
