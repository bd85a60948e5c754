// Stand-in for UnityEngine.Physics2D (2D physics settings and queries), headless.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Casts and overlaps against the live colliders (enabled, on active objects) whose layer bit
    /// (1 << gameObject.layer) is in the mask; triggers count while queriesHitTriggers is true.
    /// </summary>
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector2 gravity
        {
            get { return Physics2DWorld.Gravity; }
            set { Physics2DWorld.Gravity = value; }
        }

        /// <summary>
        /// The nearest collider along the ray. A ray that starts inside a collider hits it at
        /// distance 0 with the normal against the ray.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = Shape2D.Unit(direction);
            distance = Math.Max(distance, 0);
            RaycastHit2D best = new RaycastHit2D();
            if (dir.x == 0 && dir.y == 0)
            {
                return best;
            }
            float bestT = float.PositiveInfinity;
            foreach (ColliderShape entry in Physics2DWorld.QueryShapes(layerMask))
            {
                float t;
                Vector2 normal;
                if (entry.Shape.Raycast(origin, dir, distance, true, out t, out normal) && t < bestT)
                {
                    bestT = t;
                    Vector2 point = Shape2D.Add(origin, Shape2D.Scale(dir, t));
                    best = new RaycastHit2D(entry.Collider, point, normal, t, Fraction(t, distance), point);
                }
            }
            return best;
        }

        /// <summary>
        /// A collider touching the circle, or null; with several, the one with the lowest z.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Collider2D best = null;
            float bestZ = float.PositiveInfinity;
            foreach (ColliderShape entry in Physics2DWorld.QueryShapes(layerMask))
            {
                float z = entry.Collider.transform.position.z;
                if (z < bestZ && entry.Shape.OverlapsCircle(point, radius))
                {
                    best = entry.Collider;
                    bestZ = z;
                }
            }
            return best;
        }

        /// <summary>
        /// Sweeps a box (size, rotated by angle degrees) from origin along direction and writes the
        /// colliders it meets into results, nearest first, at most results.Length; returns the
        /// count. A collider the box already overlaps at the start is hit at distance 0 with the
        /// normal against the direction and the point on its outline nearest the box centre.
        /// </summary>
        public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = Shape2D.Unit(direction);
            distance = Math.Max(distance, 0);
            float hx = size.x * 0.5f, hy = size.y * 0.5f;
            Vector2[] box =
            {
                Shape2D.Add(origin, Shape2D.Rotate(new Vector2(-hx, -hy), angle)),
                Shape2D.Add(origin, Shape2D.Rotate(new Vector2(hx, -hy), angle)),
                Shape2D.Add(origin, Shape2D.Rotate(new Vector2(hx, hy), angle)),
                Shape2D.Add(origin, Shape2D.Rotate(new Vector2(-hx, hy), angle))
            };
            Shape2D start = Shape2D.FromPoints(ShapeKind2D.Polygon, box);
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            bool moving = dir.x != 0 || dir.y != 0;
            foreach (ColliderShape entry in Physics2DWorld.QueryShapes(layerMask))
            {
                Shape2D shape = entry.Shape;
                if (start.Overlaps(shape))
                {
                    Vector2 closest;
                    shape.DistanceToOutline(origin, out closest);
                    hits.Add(new RaycastHit2D(entry.Collider, closest, Shape2D.Neg(dir), 0, 0, origin));
                    continue;
                }
                float t;
                Vector2 point, normal;
                if (moving && shape.SweepPolygon(box, dir, distance, out t, out point, out normal))
                {
                    Vector2 centroid = Shape2D.Add(origin, Shape2D.Scale(dir, t));
                    hits.Add(new RaycastHit2D(entry.Collider, point, normal, t, Fraction(t, distance), centroid));
                }
            }
            // A stable sort keeps colliders at equal distances in registry order.
            List<RaycastHit2D> sorted = new List<RaycastHit2D>();
            foreach (RaycastHit2D hit in hits)
            {
                int i = sorted.Count;
                while (i > 0 && sorted[i - 1].distance > hit.distance)
                {
                    i--;
                }
                sorted.Insert(i, hit);
            }
            int count = Math.Min(sorted.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = sorted[i];
            }
            return count;
        }

        private static float Fraction(float t, float distance)
        {
            return distance > 0 && !float.IsInfinity(distance) ? t / distance : 0;
        }
    }
}
