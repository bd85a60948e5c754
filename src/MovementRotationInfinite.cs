/*
 * Runs each object in toMove around a continuous loop. Each object travels linearly from where it
 * is to destination at translationSpeed, jumps back to origin, and repeats. Every leg is a fresh
 * DOTween sequence whose completion callback builds the next leg, and tweens[i] holds the current
 * leg of object i so StopMovement can kill it. playing keeps a second chain from starting, and the
 * DoTheMovement, Switch and Immediate entry points all map to start or stop.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public partial class MovementRotationInfinite : MonoBehaviour, IMovementRotation, ISwitchable
{

    public Transform origin;
    public Transform destination;
    /// <summary>
    /// toMovePlatform is filled only when removePlatformersWhenTeleport is set, with one entry per
    /// toMove object in the same order and null where none was found.
    /// </summary>
    public List<Transform> toMove; private List<Platform> toMovePlatform;
    /// <summary>
    /// Sized once in Awake from toMove.Count; its indices match toMove.
    /// </summary>
    DG.Tweening.Tween[] tweens;

    public float translationSpeed = 2f;
    public bool automaticallyGetChildrenToMove = true;
    public bool dontGetOriginOrDestination = true;
    public bool removePlatformersWhenTeleport;
    public bool doOnEnable = true;
    bool playing = false;
    public bool localMovement;

    void Reset()
    {
        origin = transform;
    }
    void Awake()
    {
        // Children found automatically are appended after any objects already assigned.
        if (automaticallyGetChildrenToMove)
            GetChildren(ref toMove);
        if (removePlatformersWhenTeleport)
            GetMoverPlatfroms(toMove);

        tweens = new Tween[toMove.Count];
    }
    private void OnDrawGizmos()
    {
        Color gzmColor = Color.yellow;
        gzmColor.a = .5f;

        Gizmos.color = gzmColor;
        if (origin != null && destination != null)
            Gizmos.DrawLine(origin.position, destination.position);
    }
    private delegate Tween MovingFunction(Vector3 pos, float time, bool snap);

    private void OnEnable()
    {
        if (doOnEnable)
            StartMovement();
    }
    /// <summary>
    /// Stopping is tied to doOnEnable, so without it a loop started by hand keeps its tweens when
    /// the object is disabled.
    /// </summary>
    private void OnDisable()
    {
        if (doOnEnable)
            StopMovement();
    }

    #region IMove Members
    public void DoTheMovement()
    {
        this.StartMovement();
    }

    public void ReturnToOriginalPosition()
    {
        this.StopMovement();
    }
    #endregion

    private void GetChildren(ref List<Transform> childrenList)
    {
        var allChildren = GetComponentsInChildren<Transform>();

        // get first-level children of this using transform.GetChild and add it to the list
        childrenList.Capacity = childrenList.Count + allChildren.Length - 1;

        for (int i = 0, n = transform.childCount; i < n; i++)
        {
            var child = transform.GetChild(i);
            if (dontGetOriginOrDestination &&
                (child == origin || child == destination))
                continue;

            if (child != transform)
                childrenList.Add(child);
        }
    }

    private void GetMoverPlatfroms(List<Transform> toMove)
    {
        toMovePlatform = new List<Platform>(toMove.Count);
        foreach (var item in toMove)
        {
            // GetComponentInChildren searches the object and its descendants and returns null when
            // nothing matches, which is why MovementFunction checks for null.
            toMovePlatform.Add(item.GetComponentInChildren<Platform>());
        }
    }

    /// <summary>
    /// Places the current first-level children in world space along the origin-to-destination line
    /// at fractions i/count, so the last one stops short of destination: 4 children sit at 0, 0.25,
    /// 0.5 and 0.75 of the way.
    /// </summary>
    [Button]
    public void DistributeEqually()
    {
        List<Transform> actualTo = new List<Transform>(5);
        this.GetChildren(ref actualTo);

        Vector3 pos = origin.position;
        Vector3 totalPos = destination.position - pos;
        int count = actualTo.Count;

        for (int i = 0; i < count; i++)
        {
            actualTo[i].position = pos + totalPos * ((float)i / count);
        }
    }

    [Button]
    public void StartMovement()
    {
        if (playing)
            return;

        for (int i = 0, n = toMove.Count; i < n; i++)
        {
            // The first leg starts from each object's current position, so a stopped loop resumes
            // where it halted.
            MovementFunction(i, false);
        }
        playing = true;
    }

    private TweenCallback MakeMovementFunction(int i, bool snapToOrigin)
    {
        return () => { MovementFunction(i, snapToOrigin); };
    }

    /// <summary>
    /// Duration is distance over speed: 10 units at translationSpeed 2 take 5 seconds, so every
    /// object moves at the same linear speed wherever it starts.
    /// </summary>
    private void MovementFunction(int i, bool snapToOrigin)
    {
        var mover = toMove[i];
        if (snapToOrigin)
        {
            // Before the jump back to origin, the object's Platform gets
            // AlertPlatformBeingDestroyed; the Count check tolerates a list shorter than toMove.
            if (removePlatformersWhenTeleport)
            {
                if (toMovePlatform.Count > i)
                {
                    Platform plat = toMovePlatform[i];
                    if (plat != null)
                        plat.AlertPlatformBeingDestroyed();
                }
            }
            mover.position = (origin.position);
            // The world rotation is reset too, so each leg turns from origin's rotation to
            // destination's.
            mover.rotation = origin.rotation;
        }

        Vector3 distance = destination.position - mover.position;

        var time = distance.magnitude / translationSpeed;
        var main = DOTween.Sequence();
        main.Insert(0, MoveFunc(mover).Invoke(destination.position, time, false).SetEase(Ease.Linear));
        main.Insert(0, mover.DORotate(destination.rotation.eulerAngles, time).SetEase(Ease.Linear));
        // Completion re-enters with snapToOrigin true to start the next leg from origin; the
        // closure keeps the index i.
        main.OnComplete(() => { MovementFunction(i, true); });
        tweens[i] = main;
    }

    [Button]
    public void StopMovement()
    {
        // Only the latest leg per object is stored, which is enough because each leg creates the
        // next only when it completes.
        if (tweens != null)
        {
            foreach (var item in tweens)
            {
                item.Kill();
            }
        }
        playing = false;
    }

    #region ISwitch
    public void TurnOn()
    {
        this.StartMovement();
    }

    public void TurnOff()
    {
        this.StopMovement();
    }

    public void Switch()
    {
        if (playing)
            TurnOff();
        else
            TurnOn();
    }
    #endregion

    #region INativeSwitch same as normal
    /// <summary>
    /// No separate instant behaviour: these start or stop the loop exactly like TurnOn and TurnOff.
    /// </summary>
    public void TurnOnImmediate()
    {
        this.TurnOn();
    }

    public void TurnOffImmediate()
    {
        this.TurnOff();
    }
    #endregion
}
