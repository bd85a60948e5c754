// Stand-in for UnityEngine.RaycastHit2D (result of a 2D cast), headless.
namespace UnityEngine
{
    /// <summary>
    /// What a 2D cast found. The default value is "no hit": collider is null and the implicit bool
    /// is false.
    /// </summary>
    public struct RaycastHit2D
    {
        private Collider2D _collider;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction, Vector2 centroid)
        {
            _collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            this.fraction = fraction;
            this.centroid = centroid;
        }

        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        /// <summary>
        /// Where the cast shape's centre was at the hit (the point itself for a ray).
        /// </summary>
        public Vector2 centroid { get; set; }

        public Collider2D collider
        {
            get { return _collider; }
        }
    }
}
