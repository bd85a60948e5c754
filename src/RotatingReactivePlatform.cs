using DG.Tweening;
using UnityEngine;

/// <summary>
/// The reactive platform the rooms use: a block that
/// tilts a little on a bump and turns a quarter round on a strong push, the way the push turns it
/// about its centre. The riders, parented to it, turn with it.
/// </summary>
public class RotatingReactivePlatform : DiscreteReactivePlatform
{
    public Transform toRotate;
    public float bumpAngle = 10f;
    public float bumpInDuration = 0.05f;
    public float bumpOutDuration = 0.2f;
    public float moveAngle = 90f;
    public float moveDuration = 0.5f;

    private float restAngle;

    protected override void Awake()
    {
        base.Awake();
        if (toRotate == null)
            toRotate = transform;
        restAngle = toRotate.localEulerAngles.z;
    }

    /// <summary>The push's turning part is counter-clockwise when positive.</summary>
    private static float Sign(ForceInfo info)
    {
        return info.forceRotation >= 0 ? 1f : -1f;
    }

    protected override void BackToRestBumpPosition()
    {
        if (toRotate != null)
            toRotate.localRotation = Quaternion.Euler(0f, 0f, restAngle);
    }

    protected override Tween TweenInBump(ForceInfo info, TweenCallback onBumpEnd = null)
    {
        Tween t = toRotate.DOLocalRotate(new Vector3(0f, 0f, restAngle + Sign(info) * bumpAngle), bumpInDuration);
        if (onBumpEnd != null)
            t.OnComplete(onBumpEnd);
        return t;
    }

    protected override Tween TweenOutBump(ForceInfo info)
    {
        return toRotate.DOLocalRotate(new Vector3(0f, 0f, restAngle), bumpOutDuration);
    }

    protected override Tween TweenMove(ForceInfo info)
    {
        restAngle += Sign(info) * moveAngle;
        return toRotate.DOLocalRotate(new Vector3(0f, 0f, restAngle), moveDuration);
    }
}
