using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public partial class MovementRotation : MonoBehaviour, IMovementRotation, ISwitchable
{
    [Header("Feedbacks")]
    public Feedbacks feedbacks;
    public Transform toMove;
    /// <summary>
    /// Followers tween to the same absolute targets as toMove, not to offsets from their own pose;
    /// only TurnOffImmediate moves their position by toMove's displacement instead.
    /// </summary>
    public Transform[] toDoTheSameMovement;
    /// <summary>
    /// Position and rotation pick local or world space independently; localMovement also decides
    /// how a destination transform is converted in GetDestinationPosition.
    /// </summary>
    public bool localMovement;
    public bool disablePosition;
    public bool localRotation;
    public bool disableRotation;
    public bool doItAtStart;
    public bool doItAtEnable;
    [Header("No transform then use Vector3s")]
    public Transform destination;
    /// <summary>
    /// Used only when destination is null: destinationPos is then added to the captured start
    /// position and destinationRot is composed with the start rotation, instead of both being
    /// absolute.
    /// </summary>
    public bool addWithBeginning;
    public Vector3 destinationPos;
    public Vector3 destinationRot;

    [Space(1)]
    public float timeToMove = 1f;
    public bool useDistanceToCalculateTime;
    /// <summary>
    /// Compared with strict less-than, so with the default 0 a computed duration of 0 still builds
    /// a zero-length tween rather than snapping.
    /// </summary>
    public float timeToSnap; //if time is less than this time then snap!
    private float timeStampWhenLastMove;

    public Ease easingFunction = Ease.InOutSine;
    public float easingAmplitude = 1.70158f;
    public float easingPeriod;

    /// <summary>
    /// Set once by SetOriginalState; nothing here clears it, so the first captured pose stays the
    /// return target for the component's lifetime.
    /// </summary>
    protected bool settedOriginal;
    private Vector3 _originalPosition;
    private Vector3 _originalRotation;

    /// <summary>
    /// The getters capture lazily, so a read made before Awake still records the pose first instead
    /// of returning zero vectors.
    /// </summary>
    protected Vector3 originalPosition { get { if (!settedOriginal) SetOriginalState(); return _originalPosition; } }
    protected Vector3 originalRotation { get { if (!settedOriginal) SetOriginalState(); return _originalRotation; } }
    /// <summary>
    /// The single active sequence; starting either direction replaces it, and killing it runs the
    /// kill callback of the sequence being replaced.
    /// </summary>
    protected Sequence movement;

    public UnityEvent afterMovement = new UnityEvent();
    public UnityEvent afterReturn = new UnityEvent();

    public MovementRotationEvents otherEvents = new MovementRotationEvents();
    [System.Serializable]
    public class MovementRotationEvents
    {
        public UnityEvent beforeAnyMovement;
        public UnityEvent afterAnyMovement;
        public UnityEvent afterAnyCompleteMovement;
        public UnityEvent afterPositiveCompleteMovement;
        public UnityEvent afterNegativeCompleteMovement;
        public Enabler stuffOnWhileMovement;
        public Enabler stuffOnWhilePositiveMoviment;
    }

    /// <summary>
    /// Flips when a direction is requested, not when it finishes, so it reads true during a forward
    /// tween and false during a return.
    /// </summary>
    protected bool didMovement = false;
    public event DelMovementRotationDirectionalEvent OnStartMovementEvent;
    public event DelMovementRotationDirectionalEvent OnEndMovementEvent;
    public delegate void DelMovementRotationEvent();
    public delegate void DelMovementRotationDirectionalEvent(bool isReturningMovement);

    protected virtual void Reset()
    {
        toMove = transform;
    }
    protected virtual void Awake()
    {
        if (!settedOriginal)
        {
            SetOriginalState();
        }

        // The while-moving objects start off; OnBeginMovement switches them on and
        // OnFinishMovement switches them off again.
        if (otherEvents != null && otherEvents.stuffOnWhileMovement != null)
            otherEvents.stuffOnWhileMovement.SetEnabled(false);
    }

    /// <summary>
    /// Reads through the position and rotationEuler accessors, so the stored pose is local or world
    /// according to localMovement and localRotation at capture time; later changes to those flags
    /// do not convert it.
    /// </summary>
    protected virtual void SetOriginalState()
    {
        if (toMove == null)
        {
            toMove = transform;
        }
        _originalPosition = position;
        _originalRotation = rotationEuler;
        settedOriginal = true;
    }

    protected virtual Vector3 position
    {
        get => GetPosition(toMove);
        set
        {
            SetPosition(toMove, value);
        }
    }
    protected virtual void SetPosition(Transform mover, Vector3 value)
    {
        if (localMovement)
            mover.localPosition = value;
        else
            mover.position = value;
    }
    protected virtual Vector3 GetPosition(Transform mover)
    {
        return localMovement ? mover.localPosition : mover.position;
    }
    protected virtual void SetRotation(Transform rotater, bool local, Quaternion rotation)
    {
        if (local)
            rotater.localRotation = rotation;
        else
            rotater.rotation = rotation;
    }
    protected virtual void SetRotation(Transform rotater, bool local, Vector3 rotationEuler)
    {
        SetRotation(rotater, local, Quaternion.Euler(rotationEuler));
    }
    protected virtual Quaternion GetRotation(Transform rotater, bool local)
    {
        return local ? rotater.localRotation : rotater.rotation;
    }
    protected virtual Quaternion rotation
    {
        get => GetRotation(toMove, localRotation);
        set => SetRotation(toMove, localRotation, value);
    }
    /// <summary>
    /// Euler angles pass through a quaternion, so a value read back can differ from the one
    /// written, e.g. 370 degrees returns as 10.
    /// </summary>
    protected virtual Vector3 rotationEuler
    {
        get => rotation.eulerAngles;
        set => rotation = Quaternion.Euler(value);
    }

    void Start()
    {
        if (doItAtStart)
        {
            DoTheMovement();
        }
    }
    private void OnEnable()
    {
        if (doItAtEnable)
        {
            DoTheMovement();
        }
    }


    public bool HasDoneMovement()
    {
        return didMovement;
    }

    /// <summary>
    /// Scales timeToMove by the share of the full start-to-destination distance still left between
    /// the current position and the chosen end. Example: timeToMove 2, start at 0, destination at
    /// 10, current at 5 going forward: 5 over 10 gives 1 second. Only position counts; a
    /// rotation-only movement gets no say in the duration.
    /// </summary>
    private float GetTimeToMove(bool goingForward)
    {
        if (useDistanceToCalculateTime)
        {
            Vector3 dest = GetDestinationPosition();
            Vector3 end = goingForward ? dest : originalPosition;

            float dist = (dest - originalPosition).magnitude;
            // The current position follows the same local or world choice as the endpoints.
            return timeToMove * (((position - end)).magnitude / dist);
        }
        else return timeToMove;
    }

    [ContextMenu("Return")]
    public void ReturnToOriginalPosition()
    {
        if (!settedOriginal)
        {
            SetOriginalState();
        }

        // Set before anything plays, so a ToggleMovement during this return already heads forward
        // again.
        didMovement = false;
        // Killing runs the interrupted sequence's kill callback, so its after event, end sound and
        // OnFinishMovement fire before this movement begins.
        if (movement != null && movement.IsPlaying())
            movement.Kill();

        float timeToMove = GetTimeToMove(false);
        // Snap path: finish hooks fire first, then the pose is set directly; no begin hooks,
        // afterReturn event, end sound or complete events run.
        if (timeToMove < timeToSnap)
        {
            OnFinishMovement(true);
            TurnOffImmediate();
        }
        else
        {
            movement = DOTween.Sequence();

            TweenMoveFunction movFunc = GetMoveFunction(toMove);
            TweenRotateFunction rotFunc = GetRotationFunction(toMove, localRotation);
            // Every tween is inserted at time zero, so position, rotation and all followers run in
            // parallel with one duration and one easing.
            if (!disablePosition)
                movement.Insert(0, movFunc(originalPosition, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
            if (!disableRotation)
                movement.Insert(0, rotFunc(originalRotation, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));

            if (toDoTheSameMovement != null && toDoTheSameMovement.Length > 0)
            {
                foreach (Transform mover in toDoTheSameMovement)
                {
                    TweenMoveFunction movFunc2 = GetMoveFunction(mover);
                    TweenRotateFunction rotFunc2 = GetRotationFunction(mover);

                    // Followers are sent to toMove's captured start pose, not back to their own.
                    if (!disablePosition)
                        movement.Insert(0, movFunc2(originalPosition, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
                    if (!disableRotation)
                        movement.Insert(0, rotFunc2(originalRotation, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
                }
            }

            // End-of-movement work lives in the kill callback so an interrupted return still
            // reports finishing; the complete callback only adds the complete events.
            movement.OnKill(GetAfterFunction(afterReturn, feedbacks.sfx_onEndMovement, true));
            movement.OnComplete(GetCompleteFunction(true));

            movement.Play();

            // Begin hooks run after Play, so their listeners see the new sequence already stored
            // in movement.
            OnBeginMovement(true);
        }
    }

    /// <summary>
    /// Mirror of ReturnToOriginalPosition toward GetDestinationPosition and GetDestinationRotation.
    /// </summary>
    [ContextMenu("Move")]
    public void DoTheMovement()
    {
        if (!settedOriginal)
        {
            SetOriginalState();
        }

        didMovement = true;
        if (movement != null && movement.IsPlaying())
            movement.Kill();

        Vector3 pos = GetDestinationPosition();
        // The destination quaternion is tweened as Euler angles, so it arrives in the 0 to 360
        // range that eulerAngles returns.
        Vector3 rot = GetDestinationRotation().eulerAngles;
        float timeToMove = GetTimeToMove(true);

        // Snap path calls OnFinishMovement(false) before TurnOnImmediate, which sets the pose and
        // didMovement again; afterMovement, the end sound and the complete events are not raised.
        if (timeToMove < timeToSnap)
        {
            OnFinishMovement(false);
            TurnOnImmediate();
        }
        else
        {
            movement = DOTween.Sequence();

            TweenMoveFunction movFunc = GetMoveFunction(toMove);
            TweenRotateFunction rotFunc = GetRotationFunction(toMove, localRotation);

            if (!disablePosition)
                movement.Insert(0, movFunc(pos, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
            if (!disableRotation)
                movement.Insert(0, rotFunc(rot, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));

            if (toDoTheSameMovement != null && toDoTheSameMovement.Length > 0)
            {
                foreach (Transform mover in toDoTheSameMovement)
                {
                    TweenMoveFunction movFunc2 = GetMoveFunction(mover);
                    TweenRotateFunction rotFunc2 = GetRotationFunction(mover);

                    if (!disablePosition)
                        movement.Insert(0, movFunc2(pos, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
                    if (!disableRotation)
                        movement.Insert(0, rotFunc2(rot, timeToMove).SetEase(easingFunction, easingAmplitude, easingPeriod));
                }
            }

            // afterMovement and the end sound sit in the kill callback, so they also run when this
            // movement is cut short by another request.
            movement.OnKill(GetAfterFunction(afterMovement, feedbacks.sfx_onEndMovement, false));
            movement.OnComplete(GetCompleteFunction(false));

            movement.Play();

            OnBeginMovement(false);
        }
    }
    protected void OnBeginMovement(bool isReturn)
    {
        if (feedbacks.sfx_onStartMovement != null)
            feedbacks.sfx_onStartMovement.PlaySound(toMove);

        if (otherEvents != null) //si el de arriba es null this will generate null pointer exception
        {
            if (otherEvents.beforeAnyMovement != null)
                otherEvents.beforeAnyMovement.Invoke();
        }

        if (otherEvents != null && otherEvents.stuffOnWhileMovement != null)
            otherEvents.stuffOnWhileMovement.SetActive(true);

        if (OnStartMovementEvent != null)
            OnStartMovementEvent.Invoke(isReturn);

        timeStampWhenLastMove = Time.time;
    }
    /// <summary>
    /// Runs at every end, interrupted or natural, and for snaps; it switches the while-moving
    /// objects off and passes the direction to OnEndMovementEvent.
    /// </summary>
    protected void OnFinishMovement(bool isReturn)
    {
        if (otherEvents != null)
        {
            if (otherEvents.afterAnyMovement != null)
                otherEvents.afterAnyMovement.Invoke();
        }//si el de arriba es null this will generate null pointer exception

        if (otherEvents != null && otherEvents.stuffOnWhileMovement != null)
            otherEvents.stuffOnWhileMovement.SetActive(false);

        if (OnEndMovementEvent != null)
            OnEndMovementEvent.Invoke(isReturn);


    }
    /// <summary>
    /// Reached only from a sequence's complete callback, so snaps and interruptions never raise
    /// these; afterAnyCompleteMovement always precedes the directional event.
    /// </summary>
    protected void OnCompleteMovement(bool isReturn)
    {
        if (otherEvents != null)
        {
            if (otherEvents.afterAnyCompleteMovement != null)
                otherEvents.afterAnyCompleteMovement.Invoke();

            if (isReturn)
            {
                if (otherEvents.afterNegativeCompleteMovement != null)
                    otherEvents.afterNegativeCompleteMovement.Invoke();
            }
            else
            {
                if (otherEvents.afterPositiveCompleteMovement != null)
                    otherEvents.afterPositiveCompleteMovement.Invoke();
            }
        }//si el de arriba es null this will generate null pointer exception
    }

    #region Helpers
    private TweenRotateFunction GetRotationFunction(Transform mover)
    {
        return GetRotationFunction(mover, localRotation);
    }

    /// <summary>
    /// The closure keeps the event object, sound and direction given here, so reassigning
    /// afterMovement or afterReturn later does not change a sequence already built.
    /// </summary>
    public DG.Tweening.TweenCallback GetAfterFunction(UnityEvent evnt, SoundEffect effect, bool isReturn)
    {
        return () =>
        {
            if (evnt != null) { evnt.Invoke(); }
            if (effect != null) { effect.PlaySound(toMove); }

            OnFinishMovement(isReturn);
        };
    }
    public DG.Tweening.TweenCallback GetCompleteFunction(bool isReturn)
    {
        return () =>
        {
            OnCompleteMovement(isReturn);
        };
    }
    private delegate Tweener TweenMoveFunction(Vector3 dest, float duration, bool snapping = false);
    private delegate Tweener TweenRotateFunction(Vector3 dest, float duration, RotateMode mode = RotateMode.Fast);

    /// <summary>
    /// Chooses by the requested direction, so toggling mid-tween reverses from the current pose.
    /// </summary>
    public void ToggleMovement()
    {
        if (didMovement)
            ReturnToOriginalPosition();
        else
            DoTheMovement();
    }

    /// <summary>
    /// Example: no destination, addWithBeginning true, destinationPos (0,2,0), captured start
    /// (5,0,0) gives a target of (5,2,0).
    /// </summary>
    protected virtual Vector3 GetDestinationPosition()
    {
        // A destination transform wins over the vectors (taken into the parent's space for local
        // movement); addWithBeginning treats destinationPos as an offset from the captured start.
        return destination != null ? (localMovement && toMove.parent != null ? toMove.parent.InverseTransformPoint(destination.position) : destination.position) : (addWithBeginning ? (destinationPos + originalPosition) : destinationPos);
    }

    /// <summary>
    /// A destination transform supplies its world rotation even when localRotation is set. With
    /// addWithBeginning, destinationRot is applied on top of the start rotation: start z 30 and
    /// destinationRot z 90 give z 120.
    /// </summary>
    protected virtual Quaternion GetDestinationRotation()
    {
        var destRotation = Quaternion.Euler(destinationRot);
        return destination != null ? destination.rotation : (addWithBeginning ? (destRotation * Quaternion.Euler(originalRotation)) : destRotation);
    }
    #endregion

    [System.Serializable]
    public struct Feedbacks
    {
        public SoundEffect sfx_onStartMovement;
        public SoundEffect sfx_onEndMovement;
    }

    #region Switch
    /// <summary>
    /// Ignored when a forward movement was already requested, even while it is still playing;
    /// unlike Switch it never reverses.
    /// </summary>
    public virtual void TurnOn()
    {
        if (didMovement)
            return;

        DoTheMovement();

    }

    public virtual void TurnOff()
    {
        if (!didMovement)
            return;

        ReturnToOriginalPosition();
    }

    public virtual void Switch()
    {
        if (!didMovement)
            DoTheMovement();
        else
            ReturnToOriginalPosition();
    }

    /// <summary>
    /// Sets the final pose in one frame; killing a playing sequence still runs that sequence's kill
    /// callback, but this method raises no hooks of its own.
    /// </summary>
    public virtual void TurnOnImmediate()
    {
        if (!settedOriginal)
            SetOriginalState();

        if (movement != null && movement.IsPlaying())
            movement.Kill();

        didMovement = true;

        Vector3 destinationPosition = GetDestinationPosition();
        Quaternion destinationRotation = GetDestinationRotation();

        if (!disablePosition)
            position = destinationPosition;
        if (!disableRotation)
            rotation = destinationRotation;

        if (toDoTheSameMovement != null && toDoTheSameMovement.Length > 0)
        {
            foreach (Transform mover in toDoTheSameMovement)
            {
                if (!disablePosition)
                    SetPosition(mover, destinationPosition);
                if (!disableRotation)
                    SetRotation(mover, localRotation, destinationRotation) ;
            }
        }
    }

    public virtual void TurnOffImmediate()
    {
        if (!settedOriginal)
            SetOriginalState();

        if (movement != null && movement.IsPlaying())
            movement.Kill();

        didMovement = false;
        // prevPos is read before toMove is reset, so followers shift by toMove's displacement and
        // keep their offset: toMove at (3,0,0) returning to (0,0,0) moves a follower from (4,1,0)
        // to (1,1,0). Their rotation, however, is set absolutely.
        Vector3 prevPos = position;
        if (!disablePosition)
            position = originalPosition;
        if (!disableRotation)
            rotationEuler = originalRotation;

        if (toDoTheSameMovement != null && toDoTheSameMovement.Length > 0)
        {
            foreach (Transform mover in toDoTheSameMovement)
            {
                if (!disablePosition)
                    SetPosition(mover, GetPosition(mover) + (originalPosition - prevPos));
                if (!disableRotation)
                    SetRotation(mover, localRotation, originalRotation);
            }
        }
    }
    #endregion
}
