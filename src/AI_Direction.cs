using UnityEngine;

/// <summary>
/// Which local axis of a transform counts as its heading: reads it in world space and turns the
/// transform (about z) so that axis points along a given direction.
/// </summary>
[System.Serializable]
public class AI_Direction
{
    public enum Axis
    {
        Up,
        Right,
        Down,
        Left
    }

    public Axis axis = Axis.Up;

    public Vector3 GetDirection(Transform transform)
    {
        return transform.TransformDirection(LocalAxis());
    }

    /// <summary>
    /// A zero direction leaves the transform as it is.
    /// </summary>
    public void SetDirection(Transform transform, Vector3 direction)
    {
        if (direction.x == 0 && direction.y == 0)
        {
            return;
        }
        Vector3 local = LocalAxis();
        float wanted = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        float axisAngle = Mathf.Atan2(local.y, local.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, wanted - axisAngle);
    }

    private Vector3 LocalAxis()
    {
        switch (axis)
        {
            case Axis.Right:
                return Vector3.right;
            case Axis.Down:
                return Vector3.down;
            case Axis.Left:
                return Vector3.left;
            default:
                return Vector3.up;
        }
    }
}
