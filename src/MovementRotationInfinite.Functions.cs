using DG.Tweening;
using UnityEngine;

public partial class MovementRotationInfinite
{
    /// <summary>
    /// The tween that moves the given transform: in local space when localMovement is set,
    /// otherwise in world space.
    /// </summary>
    private MovingFunction MoveFunc(Transform mover)
    {
        if (localMovement)
            return (pos, time, snap) => mover.DOLocalMove(pos, time, snap);
        return (pos, time, snap) => mover.DOMove(pos, time, snap);
    }
}
