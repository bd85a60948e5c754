using UnityEngine;

/// <summary>
/// Flips a transform horizontally (the sign of its local x scale) so it faces the side an aim
/// points to, relative to a reference transform's right.
/// </summary>
[System.Serializable]
public class FlipTool
{
    /// <summary>
    /// The transform to flip; when empty the reference itself is flipped.
    /// </summary>
    public Transform toFlip;
    /// <summary>
    /// For art drawn facing left.
    /// </summary>
    public bool invert;

    /// <summary>
    /// An aim to the reference's right gives a positive x scale, to its left a negative one; an
    /// aim straight along its up or down changes nothing.
    /// </summary>
    public void CheckFlipAim(Transform reference, Vector3 aim)
    {
        float side = Vector3.Dot(reference.right, aim);
        if (side == 0)
        {
            return;
        }
        bool left = side < 0;
        if (invert)
        {
            left = !left;
        }
        Transform flipped = toFlip != null ? toFlip : reference;
        Vector3 scale = flipped.localScale;
        scale.x = Mathf.Abs(scale.x) * (left ? -1 : 1);
        flipped.localScale = scale;
    }
}
