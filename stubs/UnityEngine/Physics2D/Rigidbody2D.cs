// Stand-in for UnityEngine.Rigidbody2D (2D rigid body), headless.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    /// <summary>
    /// A 2D body moved by the physics step (Physics2DWorld). Dynamic bodies take gravity, forces,
    /// drag and velocity and stop against static solid colliders; kinematic bodies move only by
    /// their velocity and MovePosition/MoveRotation; static bodies do not move. The Transform holds
    /// the pose: position and rotation read and write it.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        [SerializeField]
        private RigidbodyType2D _bodyType = RigidbodyType2D.Dynamic;
        [SerializeField]
        private float _mass = 1f;
        [SerializeField]
        private float _drag;
        [SerializeField]
        private float _angularDrag = 0.05f;
        [SerializeField]
        private float _gravityScale = 1f;
        [SerializeField]
        private bool _freezeRotation;

        private Vector2 _velocity;
        private float _angularVelocity;
        private Vector2 _force;
        private float _torque;
        private bool _hasMovePosition;
        private Vector2 _movePosition;
        private bool _hasMoveRotation;
        private float _moveRotation;
        // The last rotation set or read, not wrapped to 0..360 (as Unity's rotation is not).
        private float _rotation;

        public Rigidbody2D()
        {
            Physics2DWorld.Register(this);
        }

        public RigidbodyType2D bodyType
        {
            get { return _bodyType; }
            set
            {
                _bodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    _velocity = new Vector2(0, 0);
                    _angularVelocity = 0;
                }
            }
        }

        public bool isKinematic
        {
            get { return _bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public float drag
        {
            get { return _drag; }
            set { _drag = Math.Max(value, 0); }
        }

        public float gravityScale
        {
            get { return _gravityScale; }
            set { _gravityScale = value; }
        }

        public bool freezeRotation
        {
            get { return _freezeRotation; }
            set
            {
                _freezeRotation = value;
                if (value)
                {
                    _angularVelocity = 0;
                }
            }
        }

        public Vector2 velocity
        {
            get { return _velocity; }
            set
            {
                if (_bodyType != RigidbodyType2D.Static)
                {
                    _velocity = value;
                }
            }
        }

        /// <summary>
        /// Degrees per second, counter-clockwise.
        /// </summary>
        public float angularVelocity
        {
            get { return _angularVelocity; }
            set
            {
                if (_bodyType != RigidbodyType2D.Static && !_freezeRotation)
                {
                    _angularVelocity = value;
                }
            }
        }

        public Vector2 position
        {
            get
            {
                Vector3 p = transform.position;
                return new Vector2(p.x, p.y);
            }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>
        /// Degrees about z. Follows the Transform; keeps the value last set when the Transform still
        /// shows that angle, so it is not wrapped into 0..360.
        /// </summary>
        public float rotation
        {
            get
            {
                float z = transform.eulerAngles.z;
                if (Math.Abs(Mathf.DeltaAngle(_rotation, z)) > 0.001f)
                {
                    _rotation = z;
                }
                return _rotation;
            }
            set
            {
                _rotation = value;
                Vector3 e = transform.eulerAngles;
                transform.rotation = Quaternion.Euler(e.x, e.y, value);
            }
        }

        /// <summary>
        /// Centre of mass in the body's local space (relative to its position, unrotated): the
        /// area-weighted centre of its attached colliders.
        /// </summary>
        public Vector2 centerOfMass
        {
            get
            {
                Vector2 world = WorldCenterOfMass();
                return Shape2D.Rotate(Shape2D.Sub(world, position), -rotation);
            }
        }

        /// <summary>The centre of mass in world space.</summary>
        public Vector2 worldCenterOfMass
        {
            get { return WorldCenterOfMass(); }
        }

        public int attachedColliderCount
        {
            get { return Physics2DWorld.AttachedColliders(this, false).Count; }
        }

        /// <summary>
        /// Fills results with the enabled colliders attached to this body; returns how many were written.
        /// </summary>
        public int GetAttachedColliders(Collider2D[] results)
        {
            List<Collider2D> attached = Physics2DWorld.AttachedColliders(this, false);
            int count = Math.Min(attached.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = attached[i];
            }
            return count;
        }

        /// <summary>
        /// Force accumulates until the next physics step; Impulse changes the velocity at once.
        /// Only dynamic bodies respond.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (_bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                _velocity = Shape2D.Add(_velocity, Shape2D.Scale(force, 1f / _mass));
            }
            else
            {
                _force = Shape2D.Add(_force, force);
            }
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (_bodyType != RigidbodyType2D.Dynamic || _freezeRotation)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                _angularVelocity += torque / Inertia() * Mathf.Rad2Deg;
            }
            else
            {
                _torque += torque;
            }
        }

        /// <summary>
        /// The body goes to this position at the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position)
        {
            _hasMovePosition = true;
            _movePosition = position;
        }

        public void MoveRotation(float angle)
        {
            _hasMoveRotation = true;
            _moveRotation = angle;
        }

        internal bool IsLive
        {
            get { return this != null && gameObject != null && gameObject.activeInHierarchy; }
        }

        /// <summary>
        /// One physics step of dt seconds (semi-implicit Euler, drag as in Box2D).
        /// </summary>
        internal void Simulate(float dt)
        {
            Vector2 force = _force;
            float torque = _torque;
            _force = new Vector2(0, 0);
            _torque = 0;
            bool hasMovePosition = _hasMovePosition, hasMoveRotation = _hasMoveRotation;
            _hasMovePosition = _hasMoveRotation = false;
            if (_bodyType == RigidbodyType2D.Static)
            {
                return;
            }
            if (_bodyType == RigidbodyType2D.Dynamic)
            {
                Vector2 g = Physics2D.gravity;
                _velocity = new Vector2(
                    (_velocity.x + (g.x * _gravityScale + force.x / _mass) * dt) / (1 + dt * _drag),
                    (_velocity.y + (g.y * _gravityScale + force.y / _mass) * dt) / (1 + dt * _drag));
                _angularVelocity = (_angularVelocity + torque / Inertia() * Mathf.Rad2Deg * dt) / (1 + dt * _angularDrag);
            }
            if (_freezeRotation)
            {
                _angularVelocity = 0;
            }
            Vector2 fromPosition = position;
            float fromRotation = rotation;
            Vector2 toPosition = hasMovePosition ? _movePosition : Shape2D.Add(fromPosition, Shape2D.Scale(_velocity, dt));
            float toRotation = hasMoveRotation ? _moveRotation : fromRotation + _angularVelocity * dt;
            if (_bodyType == RigidbodyType2D.Dynamic)
            {
                Physics2DWorld.MoveDynamic(this, fromPosition, fromRotation, toPosition, toRotation);
            }
            else
            {
                SetPose(toPosition, toRotation);
            }
        }

        /// <summary>
        /// Writes the pose to the Transform, touching only what changed.
        /// </summary>
        internal void SetPose(Vector2 newPosition, float newRotation)
        {
            if (newPosition.x != position.x || newPosition.y != position.y)
            {
                position = newPosition;
            }
            if (newRotation != rotation)
            {
                rotation = newRotation;
            }
        }

        internal void StopAxes(bool x, bool y)
        {
            _velocity = new Vector2(x ? 0 : _velocity.x, y ? 0 : _velocity.y);
            _angularVelocity = 0;
        }

        private Vector2 WorldCenterOfMass()
        {
            float total = 0;
            Vector2 sum = new Vector2(0, 0);
            foreach (Collider2D c in Physics2DWorld.AttachedColliders(this, false))
            {
                Shape2D shape = c.GetWorldShape();
                if (shape == null)
                {
                    continue;
                }
                Vector2 centroid;
                float area = shape.Area(out centroid);
                sum = Shape2D.Add(sum, Shape2D.Scale(centroid, area));
                total += area;
            }
            return total > 0 ? Shape2D.Scale(sum, 1f / total) : position;
        }

        /// <summary>
        /// Rotational inertia about the centre of mass, the mass spread over the colliders by area;
        /// 1 when the body has no collider with area.
        /// </summary>
        private float Inertia()
        {
            Vector2 com = WorldCenterOfMass();
            float total = 0;
            List<Shape2D> shapes = new List<Shape2D>();
            foreach (Collider2D c in Physics2DWorld.AttachedColliders(this, false))
            {
                Shape2D shape = c.GetWorldShape();
                Vector2 centroid;
                if (shape != null && shape.Area(out centroid) > 0)
                {
                    shapes.Add(shape);
                    total += shape.Area(out centroid);
                }
            }
            if (total <= 0)
            {
                return 1f;
            }
            float inertia = 0;
            foreach (Shape2D shape in shapes)
            {
                Vector2 centroid;
                float m = _mass * shape.Area(out centroid) / total;
                inertia += m * (shape.InertiaPerMass() + Shape2D.SqrDistance(centroid, com));
            }
            return Math.Max(inertia, 0.0001f);
        }
    }
}
