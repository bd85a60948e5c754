/*
 * Replaces the destination position with the point hit by a 2D raycast cast from an offset that
 * can follow the object's position and rotation; Reset turns rotation tweening off. Gizmos draw
 * the ray, the hit point and the rotated result offset.
 */
using UnityEngine;

public class MovementRotationRayCastDestination : MovementRotation
{
    [Header("Raycast: All position destination is overrided by this result")]
    public LayerMask layer;
    public Vector2 origin;
    public Vector2 direction = Vector2.up;
    public Vector2 resultRotatedOffset;

    public bool directionRelativeToRotation = true;
    public bool originRelativeToPosition = true;
    public float raycastDistance = 20f;
    public bool addOriginOffsetToDestinationResult = true;

    protected override void Reset()
    {
        base.Reset();

        disableRotation = true;
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;

        var dir = GetRaycastDirection().normalized;
        var orig = GetRaycastOrigin();
        Gizmos.DrawRay(orig, dir * raycastDistance);

        var hit = Physics2D.Raycast(orig, dir, raycastDistance, layer.value);
        Gizmos.DrawSphere(hit.point, 1f);

        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(transform.position, GetRotatedResultOffset() + transform.position);
    }

    protected override Vector3 GetDestinationPosition()
    {
        var dir = GetRaycastDirection().normalized;
        var orig = GetRaycastOrigin();
        var hit = Physics2D.Raycast(orig, dir, raycastDistance, layer.value);

        // Without the origin offset, the object lands where it would if its own position were the
        // ray origin; adding the offset puts it on the hit point. Example: object at (0,0), origin
        // (0,1), hit (0,5) gives (0,4), or (0,5) with the flag. Z comes from transform.position.
        Vector3 endPoint = (Vector3)(hit.point - orig) + transform.position;
        if (addOriginOffsetToDestinationResult)
            endPoint += (Vector3)orig - transform.position;

        if (resultRotatedOffset != Vector2.zero)
            endPoint += GetRotatedResultOffset();

        return endPoint;
    }

    protected virtual Vector2 GetRaycastOrigin()
    {
        return originRelativeToPosition ? (Vector2)(transform.rotation * origin) + (Vector2)transform.position : origin;
    }
    protected virtual Vector2 GetRaycastDirection()
    {
        return directionRelativeToRotation ? (Vector2)(transform.rotation * direction) : direction;
    }
    protected virtual Vector3 GetRotatedResultOffset()
    {
        return transform.rotation * resultRotatedOffset;
    }
}
