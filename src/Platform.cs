using UnityEngine;

/// <summary>
/// Something a Platformer can stand on. Its colliders (on this object or its children) are what
/// the casts hit; it hands out the point a jumper aims at and lands on, and tells listeners when
/// a platformer steps on or off and when it is about to go away.
/// </summary>
public class Platform : MonoBehaviour
{
    public delegate void DelPlatformerEvent(Platformer platformer);
    public delegate void DelPlatformEvent();

    public event DelPlatformerEvent OnJustSteppedIn;
    public event DelPlatformerEvent OnJustSteppedOut;
    public event DelPlatformEvent OnPlatformBeingDestroyed;

    /// <summary>
    /// One reusable marker per platform; every call moves it onto the newest hit, so callers copy
    /// it at once (the Jumper does, through its free target).
    /// </summary>
    private Transform _target;

    /// <summary>
    /// The point the ray met, turned so its up is the surface normal.
    /// </summary>
    public Transform GetRaycastTarget(RaycastHit2D hit)
    {
        return PlaceTarget(hit);
    }

    /// <summary>
    /// Where a jumper lands for this hit: the hit point, up along the normal, under the transform
    /// a grounded platformer is parented to (the collider's parent when the collider sits on a
    /// child, else this platform), so a moving part carries the landing spot along.
    /// </summary>
    public Transform GetJumpTarget(RaycastHit2D hit)
    {
        return PlaceTarget(hit);
    }

    private Transform PlaceTarget(RaycastHit2D hit)
    {
        if (hit.collider == null)
        {
            return null;
        }
        if (_target == null)
        {
            _target = new GameObject(name + "_Target").transform;
        }
        Transform parent = hit.collider.gameObject != gameObject ? hit.collider.transform.parent : transform;
        _target.SetParent(parent, false);
        _target.localScale = Vector3.one;
        _target.position = hit.point;
        _target.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(hit.normal.y, hit.normal.x) * Mathf.Rad2Deg - 90);
        return _target;
    }

    public void JustSteppedOn(Platformer platformer)
    {
        if (OnJustSteppedIn != null)
        {
            OnJustSteppedIn(platformer);
        }
    }

    public void JustSteppedOff(Platformer platformer)
    {
        if (OnJustSteppedOut != null)
        {
            OnJustSteppedOut(platformer);
        }
    }

    /// <summary>
    /// Tells the riders (through their Platformer) that this ground is going away, e.g. before it
    /// is teleported or exploded.
    /// </summary>
    public void AlertPlatformBeingDestroyed()
    {
        if (OnPlatformBeingDestroyed != null)
        {
            OnPlatformBeingDestroyed();
        }
    }

    /// <summary>
    /// Also called by hand by ExplodablePlatform before it breaks apart.
    /// </summary>
    protected virtual void OnDestroy()
    {
        AlertPlatformBeingDestroyed();
    }
}
