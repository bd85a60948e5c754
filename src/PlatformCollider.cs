using UnityEngine;

/// <summary>
/// Put next to a platform's collider to accept only some of its faces: a hit counts when its
/// normal is within maxAngle degrees of landingNormal (in this object's space).
/// </summary>
public class PlatformCollider : MonoBehaviour
{
    public Vector2 landingNormal = Vector2.up;
    public float maxAngle = 90f;

    public bool ValidateHit(RaycastHit2D hit)
    {
        if (hit.collider == null)
        {
            return false;
        }
        Vector2 allowed = transform.TransformDirection(landingNormal);
        return Vector2.Angle(allowed, hit.normal) <= maxAngle;
    }
}
