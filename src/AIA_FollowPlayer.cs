/*
 * Base for agents that chase a target reported by a CheckBounds. Each physics step, unless the
 * GameManager reports a pause, it hands control to the subclass's BehaviourFixedUpdate, which uses
 * the detection, rotation and braking helpers here. Detection reads the bounds and fires feedback
 * only when the detected state flips. Rotation sets the Rigidbody2D angle so its local up points
 * at the target, either instantly or by a capped step per physics tick. Braking runs as a
 * coroutine that shrinks velocities linearly and then zeroes them.
 */
using System;
using DG.Tweening;
using UnityEngine;

[RequireComponent (typeof(Rigidbody2D))]
public abstract class AIA_FollowPlayer : AI_Agent {

    [Header("Behaviour: Detection")]
    #region Detection Variables
	[SerializeField] CheckBounds _detection;
    [Serializable]
    public class Feedback {
        public Animator anim;
        public string detectedBool;
        public SoundEffect sfx_onDetect;

        private bool wasDetecting = false;
        public void SetDetecting(bool value, Transform where) {
            if (anim != null)
                anim.SetBool(detectedBool, value);
            if (value && sfx_onDetect != null)
                sfx_onDetect.PlaySound(where);
        }
    }
    /// <summary>
    /// Last detection result, so feedback fires on changes only; cleared in OnEnable so the first
    /// detection after re-enabling triggers it again.
    /// </summary>
    protected bool wasDetecting = false;
    #endregion

    #region Rotation Variables
    [Header("Behaviour: Rotation")]
    public bool doesItRotate;
	public bool needToRotateBeforeMoving;
    [SerializeField] float _rotationVelocity = 90;
    /// <summary>
    /// Tolerance in degrees within which the body counts as facing the target.
    /// </summary>
    [SerializeField] float _rotationDetectionConeAngle = 1;
    private Tween rotationTween;
    #endregion

    protected HealthContainer followee;

    protected Rigidbody2D body;

    public Feedback followPlayerFeedback;

    private delegate bool PlayerGroundedFunc();

    #region Monobehaviour Events
    protected override void Awake () {
		base.Awake();
        body = GetComponent<Rigidbody2D> ();
    }
	protected override void OnEnable () {
		base.OnEnable();
        wasDetecting = false;
    }
	protected override void OnDisable () {
		base.OnDisable();
        // Killed without completing, so a pending rotation tween stops with the component.
        if (rotationTween != null && rotationTween.IsPlaying())
            rotationTween.Kill(false);
    }
    void FixedUpdate() {
        if (PersistentSingleton<GameManager>.instance && PersistentSingleton<GameManager>.instance.IsPaused())
            return;
        BehaviourFixedUpdate();
    }
    protected abstract void BehaviourFixedUpdate();
    #endregion

    #region Detection: used to chase after
    public Vector2 GetDistance() {
        return _detection.DistanceVector();
    }
    protected virtual bool IsDetecting() {
        bool is_detecting = _detection.InBounds;

        // Only state changes reach the feedback, so the animator bool and the detection sound
        // aren't retriggered every tick.
        if (wasDetecting != is_detecting) {
            followPlayerFeedback.SetDetecting(is_detecting, body.transform);
        }
        wasDetecting = is_detecting;
        return is_detecting;
    }
    #endregion

    #region Rotation: provides methods to face the character to the target
    protected float GetTargetRotation(Vector2 distance) {
        // Subtracting 90 makes 0 mean the target lies along world up: distance (0,1) gives
        // 90-90=0, and (1,0) gives 0-90=-90, which is wrapped below to 270. Results fall in
        // [0,360).
        float angle_to_target = -90 + Mathf.Atan2(distance.y, distance.x) * Mathf.Rad2Deg;
        if (angle_to_target < 0) 
            angle_to_target = 360 + angle_to_target;
        return angle_to_target;
    }
    public bool IsRotatedTowardsPlayer() {
        Vector2 distance = GetDistance();
        float rotation_angle = GetTargetRotation(distance);
        return IsRotatedTowardsPlayer(rotation_angle);
    }
    protected bool IsRotatedTowardsPlayer(Vector2 distance) {
        float rotation_angle = GetTargetRotation(distance);
        return IsRotatedTowardsPlayer(rotation_angle);
    }
    protected bool IsRotatedTowardsPlayer(float rotationAngle) {
        // DeltaAngle takes the shortest signed difference, so a target of 1 against a body
        // rotation of 359 gives 2, not 358.
        return Mathf.Abs(Mathf.DeltaAngle(rotationAngle, body.rotation)) < _rotationDetectionConeAngle;
    }
    protected void DirectlyRotateToPlayer() {
        if (rotationTween != null && rotationTween.IsPlaying())     // this cancels the tween rotation if it is in progress
            rotationTween.Kill(false);

        Vector2 distance = GetDistance();
        float rotation_angle = GetTargetRotation(distance);
        body.rotation = rotation_angle;
    }
    #endregion

    #region Brake: Character can brake (not necessarily stop) its movement, rotation
    protected void CompletelyStop() {
        body.angularVelocity = 0;
        body.velocity = Vector2.zero;
    }
    protected bool Braking { get; private set; }
    protected void Brake(float timeToBrake) {
        StartCoroutine(BrakeRoutine(timeToBrake));
    }
    System.Collections.IEnumerator BrakeRoutine(float timeToBrake) {
        Braking = true;
        float velMagnitudeMax = body.velocity.magnitude;
        // Per-second decrements are fixed from the starting speeds, so braking is linear: speed 10
        // over 0.5 seconds removes 20 units per second, with each fixed step taking 20 ×
        // fixedDeltaTime along the current direction. Angular velocity shrinks the same way and
        // keeps its sign.
        float velMagnitudeDelta = velMagnitudeMax / timeToBrake;
        float angularVelMagnitudeDelta = body.angularVelocity / timeToBrake;
        float count = 0;
        while (count < timeToBrake) {
            yield return new WaitForFixedUpdate();
            count += Time.fixedDeltaTime;
            Vector2 velDelta = body.velocity.normalized * velMagnitudeDelta;
            body.velocity -= velDelta * Time.fixedDeltaTime;
            body.angularVelocity -= angularVelMagnitudeDelta * Time.fixedDeltaTime;
        }
        // Zeroes whatever speed the last step left, since the loop ends on elapsed time rather
        // than on speed.
        CompletelyStop();
        Braking = false;
    }
    #endregion

    protected void RotateTowardsFollowee(Vector3 distanceVector) {
        if (!doesItRotate || _rotationVelocity == 0) return;
		RotateTowardsFolloweeFixedUpdate(distanceVector);
	}
	bool IsTweeningRotation() {
		return rotationTween != null && rotationTween.IsPlaying();
    }
    void RotateTowardsFolloweeFixedUpdate(Vector3 distanceVector) {
        float targetRotation = GetTargetRotation(distanceVector);
        // MoveTowardsAngle caps the turn per step and takes the short way round. At 90 degrees per
        // second and a 0.02 s step, the body turns at most 1.8 degrees per tick.
        float newRotation = Mathf.MoveTowardsAngle(body.rotation, targetRotation, _rotationVelocity * Time.fixedDeltaTime);
        body.MoveRotation(newRotation);
    }
}
