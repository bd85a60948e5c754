using DG.Tweening;
using UnityEngine;

public partial class MovementRotation
{
    /// <summary>
    /// The tween that moves the given transform: in local space when localMovement is set,
    /// otherwise in world space.
    /// </summary>
    private TweenMoveFunction GetMoveFunction(Transform mover)
    {
        if (localMovement)
            return (dest, duration, snapping) => mover.DOLocalMove(dest, duration, snapping);
        return (dest, duration, snapping) => mover.DOMove(dest, duration, snapping);
    }

    /// <summary>
    /// The tween that rotates the given transform to Euler angles, in local or world space.
    /// </summary>
    private TweenRotateFunction GetRotationFunction(Transform rotater, bool local)
    {
        if (local)
            return (dest, duration, mode) => rotater.DOLocalRotate(dest, duration, mode);
        return (dest, duration, mode) => rotater.DORotate(dest, duration, mode);
    }
}
