// Stand-in for UnityEngine.EdgeCollider2D (open chain of segments), headless.
namespace UnityEngine
{
    public class EdgeCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2[] _points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override Shape2D GetWorldShape()
        {
            return Shape2D.FromPoints(ShapeKind2D.Chain, WorldPoints(_points));
        }
    }
}
