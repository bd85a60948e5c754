// Stand-in for UnityEngine.PolygonCollider2D (closed polygon collider, one path), headless.
namespace UnityEngine
{
    /// <summary>
    /// Unity exposes points and paths; this stub doesn't.
    /// </summary>
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2[] _points =
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f)
        };

        internal override Shape2D GetWorldShape()
        {
            return Shape2D.FromPoints(ShapeKind2D.Polygon, WorldPoints(_points));
        }
    }
}
