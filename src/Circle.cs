using UnityEngine;

/// <summary>
/// A circle set in the inspector: a center and a radius.
/// </summary>
[System.Serializable]
public struct Circle
{
    public Vector2 center;
    public float radius;

    public float squaredRadius
    {
        get
        {
            return radius * radius;
        }
    }

    /// <summary>
    /// True on the border too.
    /// </summary>
    public bool Contains(Vector2 point)
    {
        return (point - center).sqrMagnitude <= squaredRadius;
    }
}
