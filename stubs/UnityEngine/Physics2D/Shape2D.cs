// Stand-in helper for the 2D physics stand-in: world-space collider shapes and their plain analytic geometry.
using System;

namespace UnityEngine
{
    internal enum ShapeKind2D
    {
        Circle,
        Polygon,
        Chain
    }

    /// <summary>
    /// A collider's shape in world space: a circle, a closed polygon (convex or not) or an open
    /// chain of segments, with its axis-aligned box.
    /// </summary>
    internal sealed class Shape2D
    {
        public ShapeKind2D Kind;
        public Vector2 Center;
        public float Radius;
        public Vector2[] Points;
        public float MinX, MinY, MaxX, MaxY;

        private const float Epsilon = 1e-6f;

        public static Shape2D Circle(Vector2 center, float radius)
        {
            Shape2D s = new Shape2D();
            s.Kind = ShapeKind2D.Circle;
            s.Center = center;
            s.Radius = Math.Abs(radius);
            s.MinX = center.x - s.Radius;
            s.MaxX = center.x + s.Radius;
            s.MinY = center.y - s.Radius;
            s.MaxY = center.y + s.Radius;
            return s;
        }

        /// <summary>
        /// A polygon needs three points and a chain two; fewer give no shape at all.
        /// </summary>
        public static Shape2D FromPoints(ShapeKind2D kind, Vector2[] points)
        {
            if (points == null || points.Length < (kind == ShapeKind2D.Polygon ? 3 : 2))
            {
                return null;
            }
            Shape2D s = new Shape2D();
            s.Kind = kind;
            s.Points = points;
            s.MinX = s.MaxX = points[0].x;
            s.MinY = s.MaxY = points[0].y;
            float sx = 0, sy = 0;
            foreach (Vector2 p in points)
            {
                s.MinX = Math.Min(s.MinX, p.x);
                s.MaxX = Math.Max(s.MaxX, p.x);
                s.MinY = Math.Min(s.MinY, p.y);
                s.MaxY = Math.Max(s.MaxY, p.y);
                sx += p.x;
                sy += p.y;
            }
            s.Center = new Vector2(sx / points.Length, sy / points.Length);
            return s;
        }

        public int SegmentCount
        {
            get { return Kind == ShapeKind2D.Polygon ? Points.Length : Points.Length - 1; }
        }

        public void GetSegment(int i, out Vector2 a, out Vector2 b)
        {
            a = Points[i];
            b = Points[(i + 1) % Points.Length];
        }

        /// <summary>
        /// Area (zero for chains) and the area's centroid; used for a body's centre of mass.
        /// </summary>
        public float Area(out Vector2 centroid)
        {
            if (Kind == ShapeKind2D.Circle)
            {
                centroid = Center;
                return (float)Math.PI * Radius * Radius;
            }
            centroid = Center;
            if (Kind == ShapeKind2D.Chain)
            {
                return 0;
            }
            float a2 = 0, cx = 0, cy = 0;
            for (int i = 0; i < Points.Length; i++)
            {
                Vector2 p, q;
                GetSegment(i, out p, out q);
                float c = Cross(p, q);
                a2 += c;
                cx += (p.x + q.x) * c;
                cy += (p.y + q.y) * c;
            }
            if (Math.Abs(a2) < Epsilon)
            {
                return 0;
            }
            centroid = new Vector2(cx / (3 * a2), cy / (3 * a2));
            return Math.Abs(a2) * 0.5f;
        }

        /// <summary>
        /// Second moment of area about the centroid per unit of area (times mass gives the inertia).
        /// Polygons use their bounding box, a plain approximation.
        /// </summary>
        public float InertiaPerMass()
        {
            if (Kind == ShapeKind2D.Circle)
            {
                return 0.5f * Radius * Radius;
            }
            // For an axis-aligned rectangle this matches the exact inertia Unity's Box2D gives: a
            // 2 by 1 box gets (4 + 1) / 12 ≈ 0.417. For any other polygon the world bounding box
            // replaces the exact polygon inertia Unity computes. A unit square turned 45° has a
            // box √2 wide, so it gets (2 + 2) / 12 ≈ 0.333 here, against 1/6 in Unity.
            float w = MaxX - MinX, h = MaxY - MinY;
            return (w * w + h * h) / 12f;
        }

        public bool BoxesTouch(Shape2D other)
        {
            return MinX <= other.MaxX && other.MinX <= MaxX && MinY <= other.MaxY && other.MinY <= MaxY;
        }

        // ---------- point and overlap tests ----------

        public bool ContainsPoint(Vector2 p)
        {
            if (Kind == ShapeKind2D.Circle)
            {
                return SqrDistance(p, Center) <= Radius * Radius;
            }
            if (Kind == ShapeKind2D.Chain)
            {
                return false;
            }
            // Even-odd crossing count, which also works for concave polygons.
            bool inside = false;
            for (int i = 0, j = Points.Length - 1; i < Points.Length; j = i++)
            {
                Vector2 a = Points[i], b = Points[j];
                if ((a.y > p.y) != (b.y > p.y))
                {
                    float x = a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y);
                    if (p.x < x)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }

        public float DistanceToOutline(Vector2 p, out Vector2 closest)
        {
            if (Kind == ShapeKind2D.Circle)
            {
                Vector2 d = Sub(p, Center);
                float len = Length(d);
                closest = len < Epsilon ? new Vector2(Center.x + Radius, Center.y) : Add(Center, Scale(d, Radius / len));
                return Math.Abs(len - Radius);
            }
            float best = float.PositiveInfinity;
            closest = Points[0];
            for (int i = 0; i < SegmentCount; i++)
            {
                Vector2 a, b;
                GetSegment(i, out a, out b);
                Vector2 c = ClosestOnSegment(p, a, b);
                float dist = Distance(p, c);
                if (dist < best)
                {
                    best = dist;
                    closest = c;
                }
            }
            return best;
        }

        public bool OverlapsCircle(Vector2 center, float radius)
        {
            if (Kind == ShapeKind2D.Circle)
            {
                float r = Radius + radius;
                return SqrDistance(center, Center) < r * r;
            }
            if (Kind == ShapeKind2D.Polygon && ContainsPoint(center))
            {
                return true;
            }
            Vector2 closest;
            return DistanceToOutline(center, out closest) < radius;
        }

        /// <summary>
        /// True when the shapes share area (or a chain crosses the other shape). Chains never
        /// overlap chains, as edge colliders never touch each other.
        /// </summary>
        public bool Overlaps(Shape2D other)
        {
            if (!BoxesTouch(other))
            {
                return false;
            }
            if (Kind == ShapeKind2D.Circle)
            {
                return other.OverlapsCircle(Center, Radius);
            }
            if (other.Kind == ShapeKind2D.Circle)
            {
                return OverlapsCircle(other.Center, other.Radius);
            }
            if (Kind == ShapeKind2D.Chain && other.Kind == ShapeKind2D.Chain)
            {
                return false;
            }
            for (int i = 0; i < SegmentCount; i++)
            {
                Vector2 a, b;
                GetSegment(i, out a, out b);
                for (int j = 0; j < other.SegmentCount; j++)
                {
                    Vector2 c, d;
                    other.GetSegment(j, out c, out d);
                    if (SegmentsCross(a, b, c, d))
                    {
                        return true;
                    }
                }
            }
            return other.ContainsPoint(Points[0]) || ContainsPoint(other.Points[0]);
        }

        // ---------- casts ----------

        /// <summary>
        /// First point where the ray (unit direction) meets the shape within maxDistance. A ray
        /// that starts inside a circle or polygon hits at once, with the normal against the ray.
        /// </summary>
        public bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, bool startInside, out float t, out Vector2 normal)
        {
            t = 0;
            normal = Neg(dir);
            if (startInside && ContainsPoint(origin))
            {
                return true;
            }
            if (Kind == ShapeKind2D.Circle)
            {
                Vector2 oc = Sub(origin, Center);
                float b = Dot(oc, dir);
                float c = Dot(oc, oc) - Radius * Radius;
                float disc = b * b - c;
                if (disc < 0)
                {
                    return false;
                }
                t = -b - (float)Math.Sqrt(disc);
                if (t < 0 || t > maxDistance)
                {
                    return false;
                }
                Vector2 p = Add(origin, Scale(dir, t));
                normal = Radius > Epsilon ? Scale(Sub(p, Center), 1f / Radius) : Neg(dir);
                return true;
            }
            // With startInside false, a ray that starts inside a polygon still reports the edge it
            // leaves by. Unity's Box2D-based casts report no hit on a polygon the ray starts in,
            // as the circle branch above does here.
            bool found = false;
            t = maxDistance;
            for (int i = 0; i < SegmentCount; i++)
            {
                Vector2 a, b;
                GetSegment(i, out a, out b);
                float s;
                if (RaySegment(origin, dir, a, b, out s) && s <= t)
                {
                    t = s;
                    normal = FacingNormal(a, b, dir);
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Sweeps a convex polygon (the cast box) along a unit direction. For polygons and chains
        /// this is exact: first contact is a box corner meeting a shape edge or a shape vertex
        /// meeting a box edge. For circles: box corners against the circle, plus the circle's
        /// nearest point against each leading box edge.
        /// </summary>
        public bool SweepPolygon(Vector2[] box, Vector2 dir, float maxDistance, out float t, out Vector2 point, out Vector2 normal)
        {
            t = float.PositiveInfinity;
            point = Vector2.zero;
            normal = Neg(dir);
            bool found = false;
            foreach (Vector2 corner in box)
            {
                float s;
                Vector2 n;
                if (Raycast(corner, dir, maxDistance, false, out s, out n) && s < t)
                {
                    t = s;
                    point = Add(corner, Scale(dir, s));
                    normal = n;
                    found = true;
                }
            }
            Vector2 back = Neg(dir);
            Vector2 boxCenter = Shape2D.FromPoints(ShapeKind2D.Polygon, box).Center;
            for (int i = 0; i < box.Length; i++)
            {
                Vector2 a = box[i], b = box[(i + 1) % box.Length];
                Vector2 outward = new Vector2(b.y - a.y, a.x - b.x);
                float len = Length(outward);
                if (len < Epsilon)
                {
                    continue;
                }
                outward = Scale(outward, 1f / len);
                if (Dot(outward, Sub(a, boxCenter)) < 0)
                {
                    outward = Neg(outward);
                }
                if (Kind == ShapeKind2D.Circle)
                {
                    if (Dot(outward, dir) <= 0)
                    {
                        continue;
                    }
                    Vector2 p = Sub(Center, Scale(outward, Radius));
                    float s;
                    if (RaySegment(p, back, a, b, out s) && s <= maxDistance && s < t)
                    {
                        t = s;
                        point = p;
                        normal = Neg(outward);
                        found = true;
                    }
                    continue;
                }
                foreach (Vector2 v in Points)
                {
                    float s;
                    if (RaySegment(v, back, a, b, out s) && s <= maxDistance && s < t)
                    {
                        t = s;
                        point = v;
                        normal = FacingNormal(a, b, dir);
                        found = true;
                    }
                }
            }
            return found;
        }

        // ---------- plain vector helpers (x/y only) ----------

        public static Vector2 Add(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 Sub(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 Scale(Vector2 a, float s) { return new Vector2(a.x * s, a.y * s); }
        public static Vector2 Neg(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
        public static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
        public static float Length(Vector2 a) { return (float)Math.Sqrt(a.x * a.x + a.y * a.y); }
        public static float SqrDistance(Vector2 a, Vector2 b) { float dx = a.x - b.x, dy = a.y - b.y; return dx * dx + dy * dy; }
        public static float Distance(Vector2 a, Vector2 b) { return (float)Math.Sqrt(SqrDistance(a, b)); }

        public static Vector2 Unit(Vector2 a)
        {
            float len = Length(a);
            return len < Epsilon ? new Vector2(0, 0) : Scale(a, 1f / len);
        }

        public static Vector2 Rotate(Vector2 v, float degrees)
        {
            double r = degrees * Math.PI / 180.0;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
        }

        public static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = Sub(b, a);
            float len2 = Dot(ab, ab);
            if (len2 < Epsilon * Epsilon)
            {
                return a;
            }
            float t = Math.Max(0, Math.Min(1, Dot(Sub(p, a), ab) / len2));
            return Add(a, Scale(ab, t));
        }

        /// <summary>
        /// Unit normal of segment ab that faces against dir (towards where the ray came from).
        /// </summary>
        public static Vector2 FacingNormal(Vector2 a, Vector2 b, Vector2 dir)
        {
            Vector2 n = Unit(new Vector2(-(b.y - a.y), b.x - a.x));
            return Dot(n, dir) > 0 ? Neg(n) : n;
        }

        /// <summary>
        /// Distance t >= 0 along the unit direction at which the ray crosses segment ab; parallel
        /// segments are not hit.
        /// </summary>
        public static bool RaySegment(Vector2 origin, Vector2 dir, Vector2 a, Vector2 b, out float t)
        {
            t = 0;
            Vector2 e = Sub(b, a);
            float denom = Cross(dir, e);
            if (Math.Abs(denom) < Epsilon)
            {
                return false;
            }
            Vector2 ao = Sub(a, origin);
            t = Cross(ao, e) / denom;
            float s = Cross(ao, dir) / denom;
            return t >= 0 && s >= -Epsilon && s <= 1 + Epsilon;
        }

        public static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            Vector2 r = Sub(b, a), s = Sub(d, c);
            float denom = Cross(r, s);
            if (Math.Abs(denom) < Epsilon)
            {
                return false;
            }
            Vector2 ac = Sub(c, a);
            float t = Cross(ac, s) / denom;
            float u = Cross(ac, r) / denom;
            return t >= 0 && t <= 1 && u >= 0 && u <= 1;
        }
    }
}
