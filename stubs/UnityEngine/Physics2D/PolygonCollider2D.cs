// Stand-in for UnityEngine.PolygonCollider2D (closed polygon collider, one path), headless.
namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2[] _points =
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f)
        };

        /// <summary>
        /// Local corners of the polygon, in order; convex or concave.
        /// </summary>
        public Vector2[] points
        {
            get { return (Vector2[])_points.Clone(); }
            set { _points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        internal override Shape2D GetWorldShape()
        {
            return Shape2D.FromPoints(ShapeKind2D.Polygon, WorldPoints(_points));
        }
    }
}
