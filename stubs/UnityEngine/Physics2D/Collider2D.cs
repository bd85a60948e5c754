// Stand-in for UnityEngine.Collider2D (base of the 2D colliders), headless.
namespace UnityEngine
{
    /// <summary>
    /// Base of the 2D colliders. Each collider gives its shape in world space from its Transform
    /// (position, rotation about z, lossy scale) and its offset; queries and contacts use that.
    /// </summary>
    public abstract class Collider2D : Behaviour
    {
        [SerializeField]
        private bool _isTrigger;
        [SerializeField]
        private Vector2 _offset;

        internal readonly int physicsId;

        protected Collider2D()
        {
            physicsId = Physics2DWorld.Register(this);
        }

        public bool isTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        public Vector2 offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        /// <summary>
        /// The nearest Rigidbody2D on this object or a parent.
        /// </summary>
        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 p = transform.position;
                Shape2D shape = GetWorldShape();
                if (shape == null)
                {
                    return new Bounds(p, Vector3.zero);
                }
                Vector3 center = new Vector3((shape.MinX + shape.MaxX) * 0.5f, (shape.MinY + shape.MaxY) * 0.5f, p.z);
                return new Bounds(center, new Vector3(shape.MaxX - shape.MinX, shape.MaxY - shape.MinY, 0));
            }
        }

        /// <summary>
        /// Enabled, on an active object and not destroyed: the colliders that queries and contacts see.
        /// </summary>
        internal bool IsLive
        {
            get { return this != null && gameObject != null && enabled && gameObject.activeInHierarchy; }
        }

        /// <summary>
        /// The shape in world space, or null when the collider has too few points to have one.
        /// </summary>
        internal abstract Shape2D GetWorldShape();

        internal Vector2 WorldPoint(Vector2 local)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 v = t.rotation * new Vector3((local.x + _offset.x) * s.x, (local.y + _offset.y) * s.y, 0);
            Vector3 p = t.position;
            return new Vector2(p.x + v.x, p.y + v.y);
        }

        internal Vector2[] WorldPoints(Vector2[] local)
        {
            if (local == null)
            {
                return null;
            }
            Vector2[] world = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++)
            {
                world[i] = WorldPoint(local[i]);
            }
            return world;
        }

        /// <summary>
        /// A collider that stops touching because it is disabled, deactivated or destroyed ends its
        /// contacts at once (exit messages), as Unity does.
        /// </summary>
        private void OnDisable()
        {
            Physics2DWorld.EndContactsOf(this);
        }
    }
}
