/*
 * On its first LateUpdate, moves this object out of overlapping geometry once, then disables
 * itself. If a circle at its position touches a collider on the geometry layers, it tests grid
 * spots in rings of growing step count. Each step is crossDistance long and turned with the
 * object's rotation, and the object moves to the first free spot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnOutsideGeometry : MonoBehaviour
{
    public LayerMask geometry;
    public float crossDistance = 1;
    public float circleCastRadius = 1;

    void LateUpdate()
    {
        if(crossDistance != 0 && circleCastRadius != 0)
        {
            LookForAPlaceAndSpawn();
        }
        // Disabling after one pass means the search runs once per enable.
        enabled = false;
    }

    void LookForAPlaceAndSpawn()
    {
        if(!HasGeometry(transform.position)) return;

        // Rings 0 to 4 are tried; ring 0 is the blocked start, so real candidates begin one step
        // out. If all 33 distinct spots are blocked, the object stays where it is.
        for (int distance = 0; distance < 5; distance++)
        {
        
            foreach (var pos in GetCross(distance))
            {
                Vector3 place = GetPlace(pos.x, pos.y);
                if (!HasGeometry(place))
                {
                    transform.position = place;
                    return;
                }
            }
        }
    
    }

    struct Position
    {
        public int x;
        public int y;
    }

    IEnumerable<Position> GetCross(int distance)
    {
        yield return new Position { x = 00, y = distance };
        yield return new Position { x = 00, y = -distance };
        yield return new Position { x = distance, y = 00 };
        yield return new Position { x = -distance, y = 00 };

        yield return new Position { x = distance, y = distance };
        yield return new Position { x = distance, y = -distance };
        yield return new Position { x = -distance, y = distance };
        yield return new Position { x = -distance, y = -distance };
    }
    
    Vector3 GetPlace(int x, int y)
    {
        // For example, crossDistance 2 and cell (1,-1) give a local offset of (2,-2), which is
        // then rotated with the object.
        Vector3 result = Vector2.one * crossDistance;
        result.x *= x;
        result.y *= y;
    
        result = transform.rotation * result;
        return transform.position + result;
    }
    bool HasGeometry(int x, int y)
    {
        return HasGeometry(GetPlace(x,y));
    }
    
    bool HasGeometry(Vector3 position)
    {
        Collider2D collider = Physics2D.OverlapCircle(position, circleCastRadius, geometry.value);
        return collider != null;
    }
}
