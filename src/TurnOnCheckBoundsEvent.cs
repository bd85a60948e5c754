using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Needs CheckBounds for its inside/outside events and for DistanceVector, which gives the
/// direction the turn aims at.
/// </summary>
[RequireComponent(typeof(CheckBounds))]
public class TurnOnCheckBoundsEvent : MonoBehaviour {

    /**
     * If set, will turn the rigidbody's trajectory
     */
    public Rigidbody2D body;

    /**
     * The way to decide direction
     */
    public AI_Direction direction;

    /**
     * The transform to change direction
     */
    public Transform toDirect;

    /**
     * Optional
     */
    public Projectile toChangeDirection;

    [Header("Tweens")]

    /**
     * Should we tween?
     */
    public bool doTween;

    /**
     * How long the tween takes
     */
    public float duration;

    /**
     * How the tween eases
     */
    public AnimationCurve ease;

    [Header("Events")]

    /**
     * Happens in the Update() when it is beginning a turn
     */
    public FastTrigger onTurn;

    /**
     * Happens in the Update() when it is finishing a turn
     */
    public FastTrigger onFinishTurn;

    /**
     * Enabled only while the turn is happening
     */
    public Enabler whileTurning;

    /****************************/
    private Tween rotationTween;
    private float _tweenProgress;
    private Vector3 tweenBeginning;
    private Vector3 tweenDestination;
    private float tweenBeginningBody, tweenDestinationBody;

    /****************************/
    public float maximumRotation = 180f;
    /// <summary>
    /// When true a turn starts as the object leaves the bounds; when false, as it comes back in.
    /// </summary>
    public bool turnOnOutsideBounds = true;
    public float timeToFinish = 0.1f;
    private CheckBounds bounds;

    void Reset() {
        toDirect = transform;
    }

    void Awake() {
        if (body == null) {
            body = GetComponentInParent<Rigidbody2D> ();
        }

        bounds = GetComponent<CheckBounds> ();
    }

    void OnEnable() {
        bounds.OnInsideBounds += OnInsideBounds;
        bounds.OnOutsideBounds += OnOutsideBounds;
    }

    void OnDisable() {
        bounds.OnInsideBounds -= OnInsideBounds;
        bounds.OnOutsideBounds -= OnOutsideBounds;
    }

    void OnOutsideBounds() {
        if (turnOnOutsideBounds) {
            Turn ();
        }
    }

    void OnInsideBounds() {
        if (!turnOnOutsideBounds) {
            Turn ();
        }
    }

    public void Turn() {

        // Finishing a running tween first makes its finish feedback fire before the new turn
        // begins, so onTurn and onFinishTurn stay paired; it lands on its own destination, as the
        // fields below still hold it.
        if (rotationTween != null && rotationTween.IsPlaying ()) {
            rotationTween.Complete ();
        }

        tweenBeginning = direction.GetDirection(toDirect).normalized;
        // The turn is capped at maximumRotation degrees. At the default 180 the object can face
        // the bounds vector fully, whatever its current heading.
        tweenDestination = Vector3.RotateTowards (tweenBeginning, bounds.DistanceVector().normalized, maximumRotation * Mathf.Deg2Rad, 0f);

        if (WillTween ()) {
            FeedbackBeginTurn ();

            _tweenProgress = 0f;

            if (body != null) {
                //se tiver body, nao vá pelo setDirection da layer 1, pois ela não controla o body. 
                //Vá rotacionando o angulo do body como se faz no Follow, com MoveRotation;

                tweenBeginningBody = body.rotation;
                // This is the signed angle from up to the destination, positive counter-clockwise.
                // For example, (-1,0) gives +90 and (1,0) gives -90.
                tweenDestinationBody = Vector3.Angle(Vector3.up, tweenDestination) * Mathf.Sign(Vector3.Cross (Vector3.up, tweenDestination).z);

                Vector3 old = transform.up;

                //corrige o transform quando nao está sendo sincronizado com o body
                transform.rotation = Quaternion.Euler(0f, 0f, Vector3.Angle(Vector3.up, old) * Mathf.Sign(Vector3.Cross (Vector3.up, old).z));

                // The start angle is read back after the transform is reset, so the body tween
                // starts from the rotation the transform now shows.
                tweenBeginningBody = transform.rotation.eulerAngles.z;

                // Runs in FixedUpdate because MoveRotation on the body is applied on physics
                // steps.
                rotationTween = DOTween.To (GetTweenProgress, SetTweenProgressBody, 1f, duration)
                                            .SetUpdate (UpdateType.Fixed);

            } else {
                rotationTween = DOTween.To (GetTweenProgress, SetTweenProgress, 1f, duration);
            }

            rotationTween.SetEase (ease);
            rotationTween.OnComplete (FeedbackFinishTurn);
        } else {
            FeedbackBeginTurn ();
            direction.SetDirection (toDirect, tweenDestination);
            // Without a tween the direction is set at once, but the finish feedback still waits
            // for duration so whileTurning stays on that long.
            if (duration > 0f) {
                StartCoroutine (FeedbackFinishTurnDelay (duration));
            } else {
                FeedbackFinishTurn ();
            }
        }
    }

    float AngleOf(Vector2 direction) {
        return (Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg + 90f );
    }

    bool WillTween() {
        return doTween;
    }

    float GetTweenProgress() {
        return _tweenProgress;
    }

    void SetTweenProgress(float x) {
        _tweenProgress = x;
        // LerpUnclamped lets ease curves that go past 0 or 1 overshoot the turn, and the lerped
        // vector is not normalized.
        direction.SetDirection (toDirect, Vector3.LerpUnclamped (tweenBeginning, tweenDestination, _tweenProgress));
    }

    void SetTweenProgressBody(float x) {
        _tweenProgress = x;

        Quaternion a = transform.rotation;

        // This keeps only the z rotation, removing any x or y tilt before the body is rotated.
        transform.rotation = Quaternion.Euler (0f, 0f, a.eulerAngles.z);

        Vector3 n = Vector3.LerpUnclamped (tweenBeginning, tweenDestination, _tweenProgress);
        float desAngle = Vector3.Angle (Vector3.up, n) * Mathf.Sign (Vector3.Cross (Vector3.up, n).z);

        body.MoveRotation (desAngle);
    }

    /********************/
    void FeedbackBeginTurn() {
        onTurn.Trigger ();
        whileTurning.SetActive (true);
    }

    void FeedbackFinishTurn() {
        onFinishTurn.Trigger ();
        whileTurning.SetActive (false);

        if (toChangeDirection != null) {
            toChangeDirection.Direction = tweenDestination;
        }
    }

    /********************/
    IEnumerator FeedbackFinishTurnDelay(float delay) {
        yield return new WaitForSeconds (delay);
        FeedbackFinishTurn ();
    }
}
