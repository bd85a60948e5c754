/*
 * Describes a circle or rectangle area placed relative to an optional transform, or to the world
 * origin. It computes the vector that brings a point back inside the area. A zero radius or zero
 * size gives no correction, and DrawGizmos outlines the same area.
 */
using UnityEngine;

[System.Serializable]
public class Restriction
{
    public enum Shape
    {
        Circle,
        Rectangle
    }

    public Shape shape;
    public Circle circle;
    public Rect rect;
    public Transform relativeTo;
    public Color gizmosColor = Color.yellow;

    public Vector2 GetRestrictionVector(Vector2 positionToRestrict)
    {
        Vector2 forcePushBack = Vector2.zero;

        if (shape == Shape.Circle)
        {
            if (!IsValid(circle))
            {
                return forcePushBack;
            }

            Vector2 circleCenter = (Vector2)Get0Point() + circle.center;
            Vector2 forceDelta = circleCenter - positionToRestrict;
            // Force is how far the point lies beyond the rim. For example, with center (0,0),
            // radius 2 and point (5,0), the delta is (-5,0), force is 3 and the result is (-3,0),
            // which lands the point on the rim.
            float force = forceDelta.magnitude - circle.radius;
            if (force > 0)
            {
                forcePushBack = forceDelta.normalized * force;
            }
        }
        else
        {
            if (!IsValid(rect))
            {
                return forcePushBack;
            }

            // The copy keeps its size but is re-centered on the anchor, offset by the stored
            // center.
            Rect newrect = new Rect(rect);
            newrect.center = (Vector2)Get0Point() + rect.center;
            // Each axis is corrected separately: the excess past max is subtracted and the
            // shortfall below min is added. For example, with min (0,0), max (4,2) and point
            // (6,-1), the result is (-2,1).
            Vector2 deltamax = positionToRestrict - newrect.max;
            Vector2 deltamin = positionToRestrict - newrect.min;
            if (deltamax.x > 0)
            {
                forcePushBack.x -= deltamax.x;
            }
            else if (deltamin.x < 0)
            {
                forcePushBack.x -= deltamin.x;
            }

            if (deltamax.y > 0)
            {
                forcePushBack.y -= deltamax.y;
            }
            else if (deltamin.y < 0)
            {
                forcePushBack.y -= deltamin.y;
            }
        }

        return forcePushBack;
    }

    public void DrawGizmos()
    {
        Gizmos.color = gizmosColor;
        Vector2 zeroAnchor = (Vector2)Get0Point();

        switch (shape)
        {
            case Shape.Circle:
                Gizmos.DrawWireSphere((Vector3)zeroAnchor + (Vector3)circle.center, circle.radius);
                break;

            case Shape.Rectangle:
                Gizmos.DrawWireCube((Vector3)zeroAnchor + (Vector3)rect.center, (Vector3)rect.size);
                break;
        }
    }

    public Vector3 Get0Point()
    {
        if (relativeTo == null)
        {
            return Vector3.zero;
        }
        else
        {
            return relativeTo.position;
        }
    }

    bool IsValid(Circle circ)
    {
        return circ.radius > 0;
    }

    bool IsValid(Rect rect)
    {
        // A rect counts as valid if either its width or its height is nonzero.
        return rect.size.sqrMagnitude > 0;
    }
}
