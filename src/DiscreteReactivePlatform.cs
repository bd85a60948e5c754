/*
 * Turns a force applied at a world point into discrete reactions: the part of the force tangent to
 * the arm from the centre of mass picks, by size, a move, a bump or nothing, while a separate
 * check raises feedback when the force pushes toward the centre. Subclasses supply the actual
 * motion as tweens for bump in, bump out, move and returning to rest. A bump runs as a coroutine
 * that tweens in, holds for timeBumpingIn, tweens out and then clears its feedback. bumpRoutine,
 * bumpTween and bumpTimeCount are shared by Bump, that coroutine, KillBump and OnDisable, and a
 * playing moveTween can block both new bumps and new moves through IsMoving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public abstract class DiscreteReactivePlatform : MonoBehaviour, IReactivePlatform
{
    public delegate void DelDiscreteReactivePlatformEvent();

    public delegate void DelFeedback();

    public enum DirectionRotation
    {
        Clockwise,
        Counter_Clockwise,
        None,
    }

    public enum DirectionTranslation
    {
        Right,
        Left,
        Up,
        Down,
        None,
    }

    public struct ForceInfo
    {
        public DirectionRotation rotation;
        public DirectionTranslation translation;
        public float forceRotation;
        public float forceTranslationSquared;
    }

    [Serializable]
    public class DiscreteRotationPlatformsEvents
    {
        public UnityEvent onBump;
        public UnityEvent onMove;
        public UnityEvent onForceToInside;

        public Enabler whileTweeningBump;
        public Enabler whileTweeningRotate;
    }

    public event DelDiscreteReactivePlatformEvent OnForceToInside;

    public event DelDiscreteReactivePlatformEvent OnBump;

    public event DelDiscreteReactivePlatformEvent OnMove;

    private Rigidbody2D body;
    public Vector2 centerOfMassOffset;
    /// <summary>
    /// Threshold for the inside-push feedback, compared against the force's component pointing from
    /// the origin toward the centre of mass.
    /// </summary>
    public float forceToShow;
    public float forceToBump = 3;
    public float forceToMove = 70;

    public float timeBumpingIn = 0.1f;
    public bool bumpOnlyWhenTweenEnded = true;
    public bool moveOnlyWhenTweenEnded = true;
    public bool killBumpWhenMove;
    private Tween bumpTween;

    [Space(10)] public DiscreteRotationPlatformsEvents events;

    private Coroutine bumpRoutine;
    private float bumpTimeCount;
    private Tween moveTween;

    protected virtual void Awake()
    {
        body = GetComponentInParent<Rigidbody2D>();
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(GetCenterOfMass(), 0.25f);
    }

    public void ApplyForce(Vector2 force, Vector2 forceOrigin)
    {
        var info = CalculateForce(force, forceOrigin);
        var fRot = Mathf.Abs(info.forceRotation);
        // The move threshold is tested first, so a force above forceToMove never bumps; with the
        // defaults 3 and 70, a tangential force of -50 bumps, 80 moves and 2 does nothing.
        if (fRot > forceToMove)
        {
            Move(info);
        }
        else if (fRot > forceToBump)
        {
            Bump(info);
        }

        if (body != null)
        {
            Debug.LogFormat("Force direction is {0}-{1}={2}", GetCenterOfMass(), forceOrigin,
                body.centerOfMass - forceOrigin);
            // vec points from the origin to the centre, so the dot product is how hard the force
            // pushes inward; centre (0,0), origin (0,-1) and force (0,5) give 5, which fires when
            // forceToShow is 3, whatever the move or bump outcome was.
            var vec = (GetCenterOfMass() - forceOrigin).normalized;
            var forceToInside = Vector2.Dot(force, vec);
            Debug.LogFormat("Force inside? {0} dot {1} = {2} > {3}? {4}", vec, force, forceToInside, forceToShow,
                forceToInside > forceToShow);
            if (forceToInside > forceToShow)
            {
                ForceToInsideFeedback();
            }
        }
    }

    protected virtual ForceInfo CalculateForce(Vector2 force, Vector2 forceOrigin)
    {
        var dir = forceOrigin - GetCenterOfMass();

        // Turning the arm 90 degrees about z gives its tangent, and dividing by its length makes
        // fRot the force's tangential component; arm (1,0) and force (0,5) give 5, which is
        // labelled Clockwise. If the origin sits on the centre the arm is zero, fRot is NaN,
        // rotation stays None and ApplyForce passes neither threshold.
        var dirNormal = Quaternion.AngleAxis(90, Vector3.forward) * dir;
        var fRot = Vector2.Dot(force, dirNormal) / dirNormal.magnitude;
        var rot = DirectionRotation.None;
        if (fRot > 0)
        {
            rot = DirectionRotation.Clockwise;
        }
        else if (fRot < 0)
        {
            rot = DirectionRotation.Counter_Clockwise;
        }

        var dirTrans = DirectionTranslation.None;
        // The dominant axis picks the translation, so (3,-4) gives Down; equal magnitudes,
        // including a zero force, leave it as None.
        if (Mathf.Abs(force.y) > Mathf.Abs(force.x))
        {
            if (force.y > 0)
            {
                dirTrans = DirectionTranslation.Up;
            }
            else
            {
                dirTrans = DirectionTranslation.Down;
            }
        }
        else if (Mathf.Abs(force.x) > Mathf.Abs(force.y))
        {
            if (force.x > 0)
            {
                dirTrans = DirectionTranslation.Right;
            }
            else
            {
                dirTrans = DirectionTranslation.Left;
            }
        }

        return new ForceInfo
        {
            rotation = rot,
            translation = dirTrans,
            forceRotation = fRot,
            forceTranslationSquared = force.sqrMagnitude
        };
    }

    protected virtual Vector2 GetCenterOfMass()
    {
        return (Vector2) transform.position + centerOfMassOffset;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        // A bump cut short here never clears bumpRoutine or its feedback by itself.
        if (bumpRoutine != null)
        {
            StopBumpFeedback();
            KillBump();
        }
    }

    protected void Bump(ForceInfo forceInfo)
    {
        // While a move tween is playing and this flag is set, the bump is dropped entirely.
        if (bumpOnlyWhenTweenEnded && IsMoving()) return;

        // The hold is refilled before the restart check, so a bump arriving while a routine is
        // running extends its hold: with 0.1 seconds, a second bump 0.06 seconds in keeps it held
        // until 0.16 seconds.
        bumpTimeCount = timeBumpingIn;
        if (ShouldRestartBump(forceInfo))
        {
            KillBump();
            bumpRoutine = StartCoroutine(BumpingRoutine(forceInfo));
            // With no bump-in tween the routine has already ended inside StartCoroutine.
            if (bumpTween == null) bumpRoutine = null;
        }
    }

    protected virtual bool ShouldRestartBump(ForceInfo info)
    {
        // By default a new bump only restarts the tweens when no bump routine is running;
        // overrides can restart on other conditions.
        return bumpRoutine == null;
    }

    private IEnumerator BumpingRoutine(DiscreteReactivePlatform.ForceInfo forceInfo)
    {
        // BumpFeedback is handed to the subclass as the in-tween's callback, so when onBump fires
        // depends on the subclass.
        bumpTween = TweenInBump(forceInfo, BumpFeedback);
        if (bumpTween == null)
        {
            bumpRoutine = null;
            yield break;
        }
        while (bumpTimeCount > 0)
        {
            yield return new WaitForEndOfFrame();
            bumpTimeCount -= Time.deltaTime;
        }
        // A still-playing in-tween is killed first so it does not fight the out-tween.
        if (bumpTween != null && bumpTween.IsPlaying()) bumpTween.Kill();
        bumpTween = TweenOutBump(forceInfo);
        if (bumpTween != null)
            yield return new WaitForSeconds(bumpTween.Duration());

        StopBumpFeedback();
        bumpRoutine = null;
    }

    protected void KillBump()
    {
        // Feedback is left alone here, which is why OnDisable calls StopBumpFeedback before this.
        if (bumpRoutine != null) StopCoroutine(bumpRoutine);
        bumpRoutine = null;
        if (bumpTween != null) bumpTween.Kill();
        bumpTween = null;
        BackToRestBumpPosition();
    }

    protected void Move(DiscreteReactivePlatform.ForceInfo forceInfo)
    {
        // Move feedback fires before the gate, so onMove and whileTweeningRotate are raised even
        // when the move is skipped because a move tween is still playing.
        MoveFeedback();
        if (moveOnlyWhenTweenEnded && IsMoving()) return;

        if (killBumpWhenMove)
            KillBump();

        moveTween = TweenMove(forceInfo);
        // whileTweeningRotate is only switched off when the move tween completes.
        moveTween.OnComplete(StopMoveFeedback);
    }

    protected bool IsMoving()
    {
        return moveTween != null && moveTween.IsPlaying();
    }

    private void ForceToInsideFeedback()
    {
        if (OnForceToInside != null)
            OnForceToInside.Invoke();
        if (events != null)
            if (events.onForceToInside != null)
                events.onForceToInside.Invoke();
    }

    private void BumpFeedback()
    {
        if (OnBump != null)
            OnBump.Invoke();
        // Unlike ForceToInsideFeedback, this and the other feedback methods expect events and its
        // members to be assigned.
        events.onBump.Invoke();
        events.whileTweeningBump.SetEnabled(true);
    }

    private void StopBumpFeedback()
    {
        events.whileTweeningBump.SetEnabled(false);
    }

    private void MoveFeedback()
    {
        if (OnMove != null)
            OnMove.Invoke();
        events.onMove.Invoke();
        events.whileTweeningRotate.SetEnabled(true);
    }

    private void StopMoveFeedback()
    {
        events.whileTweeningRotate.SetEnabled(false);
    }

    protected abstract void BackToRestBumpPosition();
    protected abstract Tween TweenInBump(DiscreteReactivePlatform.ForceInfo info, TweenCallback onBumpEnd = null);
    protected abstract Tween TweenOutBump(DiscreteReactivePlatform.ForceInfo info);
    protected abstract Tween TweenMove(DiscreteReactivePlatform.ForceInfo info);

    /// <summary>
    /// The explicit interface property forwards to the component's own enabled flag, so callers
    /// holding an IReactivePlatform switch this behaviour on and off.
    /// </summary>
    bool IReactivePlatform.enabled
    {
        get
        {
            return enabled;
        }

        set
        {
            enabled = value;
        }
    }
}
