// Stand-in for UnityEngine.Collision2D (what OnCollision*2D receives), headless.
namespace UnityEngine
{
    /// <summary>
    /// A contact seen from one side: collider is the other side's collider, otherCollider this side's.
    /// </summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Collider2D otherCollider, Rigidbody2D rigidbody, Rigidbody2D otherRigidbody)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.rigidbody = rigidbody;
            this.otherRigidbody = otherRigidbody;
            Vector2 v = rigidbody != null ? rigidbody.velocity : new Vector2(0, 0);
            Vector2 ov = otherRigidbody != null ? otherRigidbody.velocity : new Vector2(0, 0);
            relativeVelocity = new Vector2(v.x - ov.x, v.y - ov.y);
        }

        public Collider2D collider { get; private set; }
        public Collider2D otherCollider { get; private set; }
        public Rigidbody2D rigidbody { get; private set; }
        public Rigidbody2D otherRigidbody { get; private set; }
        public Vector2 relativeVelocity { get; private set; }
    }
}
