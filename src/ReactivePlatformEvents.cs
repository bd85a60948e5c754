/*
 * Sorts each force on a platform by the angle between it and the vector from its origin to the
 * parent rigidbody's world centre of mass: within angleInside it raises onForceToInside, within
 * angleOutside onForceToSide, and beyond that neither. Forces weaker than the minimum are ignored,
 * and onAnyForce fires for every force that passes the minimum, even without a body.
 */
using UnityEngine;
using UnityEngine.Events;

public class ReactivePlatformEvents : MonoBehaviour, IReactivePlatform
{
    public float angleInside = 45;
    public float angleOutside = 90;
    public UnityEvent onAnyForce;
    public UnityEvent onForceToInside;
    public UnityEvent onForceToSide;

    public float minimumForceToFeelAnything;
    Rigidbody2D body;

    void Awake()
    {
        body = GetComponentInParent<Rigidbody2D>();
    }

    public void ApplyForce(Vector2 force, Vector2 forceOrigin)
    {
        if (force.magnitude < minimumForceToFeelAnything)
            return;
        if (onAnyForce != null)
            onAnyForce.Invoke();
        if (body != null)
        {
            // Vector2.Angle is unsigned, from 0 to 180; with origin (0,-1) and centre (0,0), force
            // (1,1) gives 45 degrees, which counts as inside at the default, while (1,0) gives 90
            // and counts as side.
            var angle = Vector2.Angle(GetOriginToCenterVector(body, forceOrigin), force);
            if (angle <= angleInside)
            {
                if (onForceToInside != null)
                    onForceToInside.Invoke();
            }
            else if (angle <= angleOutside)
            {
                if (onForceToSide != null)
                    onForceToSide.Invoke();
            }
        }
    }

    /// <summary>
    /// Both the world centre of mass and origin are world positions.
    /// </summary>
    Vector2 GetOriginToCenterVector(Rigidbody2D rb, Vector2 origin)
    {
        return rb.worldCenterOfMass - origin;
    }

    bool IReactivePlatform.enabled
    {
        get
        {
            return enabled;
        }

        set
        {
            enabled = value;
        }
    }
}
