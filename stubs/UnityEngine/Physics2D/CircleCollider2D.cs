// Stand-in for UnityEngine.CircleCollider2D (circle collider), headless.
using System;

namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        [SerializeField]
        private float _radius = 0.5f;

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        /// <summary>
        /// The radius grows with the larger of the x and y scales, as in Unity.
        /// </summary>
        internal override Shape2D GetWorldShape()
        {
            Vector3 s = transform.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return Shape2D.Circle(WorldPoint(new Vector2(0, 0)), _radius * scale);
        }
    }
}
