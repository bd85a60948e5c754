/*
 * Moves a 2D rigidbody along the child transforms of getPathFromChildren with DOTween, one node at
 * a time, in an endless coroutine. GetPath turns the children into a node sequence that depends on
 * pathStyle. TweenRoutine walks that sequence using currentNode as the shared index, so
 * GetSpecificNode, AddSpawnPoint and the routine all count positions in the sequence, not child
 * indices. Before each leg, DoWaitRoutine plays stop feedback, pauses, turns the body through
 * RotateFeedback and plays pre-move feedback, and then DoTweenToRoutine runs the move. Enabling
 * starts the routine when the path has children, and disabling stops it and kills the move tween.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
public class AIT_FollowPath : AI_Agent {
    [Header("The path")]
    public Rigidbody2D rb;
    public Transform getPathFromChildren;
    /// <summary>
    /// Index into the sequence from GetPath, not into the child list: with three children in
    /// Ping_Pong the sequence is 0,1,2,1,0, so index 3 is child 1. The routine places the body at
    /// this node when it starts.
    /// </summary>
    public int currentNode;
    public PathStyle pathStyle = PathStyle.Circular;
    [Header("The movement")]
    public float timeAfterEachStop;
    /// <summary>
    /// Seconds between the pre-move feedback and the start of the move.
    /// </summary>
    public float timeBeforeTweenFeedback;
    public RotationStyle rotationStyle;
    public RotationDurationStyle rotationDurationStyle;
    public Ease rotationTweenEase = Ease.InCubic;
    public float rotationTweenDuration;
    /// <summary>
    /// When set, a turn lasts at most as long as the move that follows it.
    /// </summary>
    public bool capRotationTweenTimeByTranslationTime;
    public TimeStyle tweenDurationStyle;
    /// <summary>
    /// Seconds per leg when tweenDurationStyle is Duration.
    /// </summary>
    public float tweenDuration = 1;
    /// <summary>
    /// Units per second when tweenDurationStyle is Speed.
    /// </summary>
    public float tweenSpeed = 1;
    public Ease tweenEase = Ease.InOutSine;
    [Space]
    public Feedback feedback = new Feedback ();
    private Sequence sequence;
    private Coroutine routine;
    /// <summary>
    /// Kept so that the next move can complete it and OnDisable can kill it.
    /// </summary>
    private Tween tweenNow;
    private Tween rotationTweenNow;
    private Vector3 initialPosition;
    /// <summary>
    /// Groups the animator triggers, sounds, effects and events for each phase of a leg; each
    /// method skips any hook left unassigned.
    /// </summary>
    [System.Serializable]
    public class Feedback {

        public Animator animator;
        public string stopTrigger;
        public string preTrigger;
        public string moveTrigger;
        public SoundEffect sfx_onStop;
        public SoundEffect sfx_onPreMove;
        public SoundEffect sfx_onMove;
        public SoundEffect sfx_onTeleport;
        public VFX vfx_onTeleport;
        public UnityEngine.Events.UnityEvent onEveryStop;
        public UnityEngine.Events.UnityEvent onTheEndOfPath;

        public void Stopped (Transform where) {

            if (animator != null) {
                animator.SetTrigger (stopTrigger);
            }

            if (onEveryStop != null) {
                onEveryStop.Invoke ();
            }

            if (sfx_onStop != null) {
                sfx_onStop.PlaySound (where);
            }
        }

        public void PreAttack (Transform where) {
            if (animator != null) {
                animator.SetTrigger (preTrigger);
            }

            if (sfx_onPreMove != null) {
                sfx_onPreMove.PlaySound (where);
            }
        }

        public void Move (Transform where) {

            if (animator != null) {
                animator.SetTrigger (moveTrigger);
            }

            if (sfx_onMove != null) {
                sfx_onMove.PlaySound (where);
            }
        }
        public void Teleport (Transform where) {
            if (vfx_onTeleport != null) {
                vfx_onTeleport.Play ();
            }
            if (sfx_onTeleport != null) {
                sfx_onTeleport.PlaySound (where);
            }
        }
    }

    /// <summary>
    /// Ping_Pong walks to the last child and back, Circular returns to the first child, and
    /// Teleport walks to the last child and then jumps back to the first.
    /// </summary>
    public enum PathStyle {
        Ping_Pong = 0,
        Circular = 1,
        Teleport = 2,
    }

    /// <summary>
    /// Applies only when the turn is tweened: NeverWait moves at once, WaitToRotate waits the turn
    /// time only if the body actually turns, and AlwaysWait waits it anyway.
    /// </summary>
    public enum RotationDurationStyle {
        NeverWait = 0,
        WaitToRotate = 1,
        AlwaysWait = 2,
    }

    public enum RotationStyle {
        DirectionOfMovement = 0,
        DirectionOfNode = 1,
        NoRotation = 2,
    }

    public enum TimeStyle {
        Duration = 0,
        Speed = 1,
    }

    /// <summary>
    /// In the editor, fills rb with the Rigidbody2D on this object or a parent.
    /// </summary>
    protected override void Reset () {
        base.Reset ();

        rb = GetComponentInParent<Rigidbody2D> ();
    }
    /// <summary>
    /// Draws the sequence as GetPath yields it: the first node as a red sphere, the rest
    /// half-transparent yellow, with lines between consecutive nodes, so Circular shows its closing
    /// line.
    /// </summary>
    private void OnDrawGizmos () {
        Transform before = null;
        Color drawColor = Color.yellow;
        drawColor.a = 0.5f;

        Gizmos.color = Color.red;

        foreach (var thisPoint in GetPath()) {
            if (before != null) {
                Gizmos.DrawLine (before.position, thisPoint.position);
            }
            Gizmos.DrawSphere (thisPoint.position, 0.25f);

            Gizmos.color = drawColor;

            before = thisPoint;
        }
    }
    protected override void OnEnable () {
        // Without a path parent, the agent disables itself before the base class subscribes to the
        // death event.
        if (getPathFromChildren == null) {
            enabled = false;
            return;
        }

        base.OnEnable ();

        // With no children there is nothing to walk, so no routine starts.
        if (getPathFromChildren.childCount > 0) {
            routine = StartCoroutine (TweenRoutine ());
        }
    }

    protected override void OnDisable () {
        base.OnDisable ();

        // Kill(false) leaves the body where it is instead of snapping it to the tween's end.
        if (tweenNow != null && tweenNow.IsPlaying ()) {
            tweenNow.Kill (false);
        }

        StopAllCoroutines ();
        routine = null;
    }

    /// <summary>
    /// Before enabling, this moves the start node. While the routine runs, a positive amount makes
    /// the current pass skip that many nodes, because no index matches until the pass counter
    /// catches up.
    /// </summary>
    public void AddSpawnPoint (int amount) {
        currentNode += amount;
    }
    private bool WillTeleport () {
        return pathStyle == PathStyle.Teleport;
    }
    /// <summary>
    /// Rotation is set before position, so DirectionOfMovement measures from the old spot toward
    /// the new node. The node is returned so it can serve as the next leg's start.
    /// </summary>
    private Transform Teleport (int where, bool feedback) {
        Transform newTarget = GetSpecificNode (where);
        rb.rotation = GetRotationAngleTarget (rb.transform, newTarget);
        rb.transform.position = newTarget.position;

        if (feedback) {
            TeleportFeedback ();
        }

        return newTarget;
    }

    private IEnumerator TweenRoutine () {
        Transform before = GetSpecificNode (currentNode);

        // The body snaps to the start node, so each enable restarts from currentNode.
        rb.transform.position = before.position;

        while (true) {
            currentNode++;
            int currentPathNode = 0;
            int pathLength = 0;

            // Each pass skips entries until the pass index equals currentNode, and from then on
            // both counters advance together. For example, Circular over three children is 0,1,2,0
            // (length 4): starting at 0, currentNode becomes 1, the body moves to 1, 2 and 0, and
            // currentNode ends at 4.
            foreach (var thisPoint in GetPath()) {
                pathLength++;
                if (currentPathNode != currentNode) { // Search for the correct one
                    currentPathNode++;
                    continue;
                }

                float duration = GetTweenDuration (before, thisPoint);
                yield return DoWaitRoutine (thisPoint, duration);
                WalkFeedback ();
                yield return DoTweenToRoutine (thisPoint, duration);

                before = thisPoint;
                currentPathNode++;
                currentNode++;

            }

            feedback.onTheEndOfPath.Invoke ();
            currentPathNode -= pathLength;
            // 4 - 4 = 0, and the next pass's increment targets index 1, so the closing node 0 is
            // not walked twice. A currentNode past the end drops by one length per pass until some
            // node matches.
            currentNode -= pathLength;

            // An empty sequence would make the loop run without yielding, so it waits a frame.
            if (pathLength == 0) {
                yield return new WaitForEndOfFrame ();
            }

            // A Teleport pass ends at the last child; the body jumps to node 0 and the next pass
            // starts from there.
            if (WillTeleport ()) {
                before = Teleport (0, true);
            }
        }

    }

    /// <summary>
    /// For Speed, nodes 4 units apart with tweenSpeed 2 give 2 seconds; a missing endpoint gives 0.
    /// </summary>
    private float GetTweenDuration (Transform from, Transform to) {
        switch (tweenDurationStyle) {
            case TimeStyle.Duration:
                return tweenDuration;
            case TimeStyle.Speed:
                if (to == null || from == null) { return 0; }
                return (to.position - from.position).magnitude / tweenSpeed;
            default:
                break;
        }

        return tweenDuration;
    }
    /// <summary>
    /// Returns a Rigidbody2D angle in degrees that points the body's up axis along the chosen
    /// vector. Atan2 measures from +x, hence the -90: a target straight to the right gives -90.
    /// NoRotation returns the current angle, and DirectionOfMovement measures from rb, not from
    /// `from`.
    /// </summary>
    private float GetRotationAngleTarget (Transform from, Transform to) {
        switch (rotationStyle) {
            case RotationStyle.NoRotation:
                Vector2 currentVector = from.rotation * Vector2.up;
                return Mathf.Atan2 (currentVector.y, currentVector.x) * Mathf.Rad2Deg - 90;
            case RotationStyle.DirectionOfMovement:
                Vector2 toVector = (to.position - rb.transform.position).normalized;
                return Mathf.Atan2 (toVector.y, toVector.x) * Mathf.Rad2Deg - 90;
            case RotationStyle.DirectionOfNode:
                Vector2 toVectorRotation = (to.rotation * Vector2.up);
                return Mathf.Atan2 (toVectorRotation.y, toVectorRotation.x) * Mathf.Rad2Deg - 90;
            default:
                break;
        }

        return 0;
    }

    private IEnumerator RotateFeedback (Transform to, float rotationDuration) {
        if (rotationTweenNow != null && rotationTweenNow.IsPlaying ()) {
            // The previous turn is jumped to its end so the new relative turn starts from its
            // final angle.
            rotationTweenNow.Complete ();
        }

        if (rotationStyle != RotationStyle.NoRotation) {
            float angleTarget = GetRotationAngleTarget (rb.transform, to);

            if (rotationDuration > 0) {
                // A difference of 1 degree or less makes no tween, and WaitToRotate then skips its
                // wait.
                bool theresRotation = Mathf.Abs (angleTarget - rb.rotation) > 1;
                if (theresRotation) {
                    // DeltaAngle gives the signed short-way difference in -180..180, and
                    // SetRelative adds it. For example, going from 350 to 10 degrees turns by +20.
                    rotationTweenNow = rb.DORotate (Mathf.DeltaAngle (rb.transform.eulerAngles.z, angleTarget), rotationDuration).SetEase (rotationTweenEase).SetRelative ();

                    rotationTweenNow.OnComplete (() => {
                        // The tween only adds the difference, so at the end the exact target angle
                        // is set.
                        rb.MoveRotation (angleTarget);
                    });
                }

                switch (rotationDurationStyle) {
                    case RotationDurationStyle.NeverWait:
                        break;
                    case RotationDurationStyle.WaitToRotate:
                        if (theresRotation) {
                            yield return new WaitForSeconds (rotationDuration);
                        }
                        break;
                    case RotationDurationStyle.AlwaysWait:
                        yield return new WaitForSeconds (rotationDuration);
                        break;
                    default:
                        break;
                }
            } else {
                // A duration of zero or less snaps the angle without waiting.
                rb.MoveRotation (angleTarget);
            }
        }

    }

    /// <summary>
    /// Runs the stop half of a leg in order: stop feedback, pause, turn, pre-move feedback,
    /// pre-move pause. The caller then plays move feedback and starts the move.
    /// </summary>
    private IEnumerator DoWaitRoutine (Transform to, float translationTweenDuration) {
        StoppedFeedback ();
        if (timeAfterEachStop > 0) {
            yield return new WaitForSeconds (timeAfterEachStop);
        }

        // With capping on, rotationTweenDuration 1 and a 0.4 s move give a 0.4 s turn.
        float rotationDuration = capRotationTweenTimeByTranslationTime ? Mathf.Min (rotationTweenDuration, translationTweenDuration) : rotationTweenDuration;
        yield return RotateFeedback (to, rotationDuration);

        WillWalkFeedback ();
        if (timeBeforeTweenFeedback > 0) {
            yield return new WaitForSeconds (timeBeforeTweenFeedback);
        }
    }

    private IEnumerator DoTweenToRoutine (Transform t, float duration) {
        if (tweenNow != null && tweenNow.IsPlaying ()) {
            // A move still playing is snapped to its end before the new one starts.
            tweenNow.Complete ();
        }

        tweenNow = rb.DOMove (t.position, duration).SetEase (tweenEase);

        // The routine waits the same number of seconds rather than waiting on the tween.
        yield return new WaitForSeconds (duration);
    }

    /// <summary>
    /// Negative indices add the sequence length until they are non-negative, so -1 on a length-4
    /// sequence becomes 3. An index past the end returns the body's own transform.
    /// </summary>
    private Transform GetSpecificNode (int nodeIndex = 0) {
        while (nodeIndex < 0) {
            foreach (var thisNode in GetPath()) {
                nodeIndex++;
            }
        }
        foreach (var thisNode in GetPath()) {
            nodeIndex--;
            if (nodeIndex < 0) {
                return thisNode;
            }
        }

        return rb.transform;
    }

    /// <summary>
    /// Built lazily from the parent's current children on each enumeration. Without a parent, the
    /// body is the only node. Three children give 0,1,2,1,0 for Ping_Pong, 0,1,2,0 for Circular and
    /// 0,1,2 for Teleport.
    /// </summary>
    private IEnumerable<Transform> GetPath () {
        if (getPathFromChildren == null) {
            yield return rb.transform;
            yield break;
        }
        switch (pathStyle) {
            case PathStyle.Ping_Pong:
                if (getPathFromChildren != null) {
                    for (int i = 0; i < getPathFromChildren.childCount; i++) {
                        yield return getPathFromChildren.GetChild (i).transform;
                    }

                    // Starts at childCount - 2 so the last child is not repeated at the turn.
                    for (int i = getPathFromChildren.childCount - 2; i >= 0; i--) {
                        yield return getPathFromChildren.GetChild (i).transform;
                    }
                }
                break;
            case PathStyle.Circular:
                if (getPathFromChildren != null) {
                    for (int i = 0; i < getPathFromChildren.childCount; i++) {
                        yield return getPathFromChildren.GetChild (i).transform;
                    }
                    yield return getPathFromChildren.GetChild (0).transform;
                }
                break;
            case PathStyle.Teleport:
                for (int i = 0; i < getPathFromChildren.childCount; i++) {
                    yield return getPathFromChildren.GetChild (i).transform;
                }
                break;
            default:
                yield return rb.transform;
                break;
        }
    }

    /// <summary>
    /// Each wrapper passes the body's transform to Feedback as the place to play sounds.
    /// </summary>
    private void StoppedFeedback () {
        feedback.Stopped (rb.transform);
    }
    private void WillWalkFeedback () {
        feedback.PreAttack (rb.transform);
    }
    private void WalkFeedback () {
        feedback.Move (rb.transform);
    }
    private void TeleportFeedback () {
        feedback.Teleport (rb.transform);
    }
}
