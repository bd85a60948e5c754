// Stand-in for UnityEngine.EdgeCollider2D (open chain of segments), headless.
namespace UnityEngine
{
    public class EdgeCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2[] _points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        public Vector2[] points
        {
            get { return (Vector2[])_points.Clone(); }
            set { _points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        internal override Shape2D GetWorldShape()
        {
            return Shape2D.FromPoints(ShapeKind2D.Chain, WorldPoints(_points));
        }
    }
}
