// Stand-in for UnityEngine.BoxCollider2D (rectangle collider), headless.
namespace UnityEngine
{
    /// <summary>
    /// Unity rounds the corners by edgeRadius; this stub has none.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2 _size = new Vector2(1, 1);

        public Vector2 size
        {
            get { return _size; }
            set { _size = value; }
        }

        internal override Shape2D GetWorldShape()
        {
            float hx = _size.x * 0.5f, hy = _size.y * 0.5f;
            Vector2[] corners =
            {
                WorldPoint(new Vector2(-hx, -hy)),
                WorldPoint(new Vector2(hx, -hy)),
                WorldPoint(new Vector2(hx, hy)),
                WorldPoint(new Vector2(-hx, hy))
            };
            return Shape2D.FromPoints(ShapeKind2D.Polygon, corners);
        }
    }
}
