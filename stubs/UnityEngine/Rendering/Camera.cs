// Stand-in for UnityEngine.Camera: an orthographic view over the host's screen (Screen.width x Screen.height); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        [SerializeField] float _orthographicSize = 5f;
        [SerializeField] Color _backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);

        float fixedAspect = -1f;

        static Camera()
        {
            EngineLoop.Resetting += () => all.Clear();
        }

        public Camera()
        {
            all.Add(this);
        }

        /// <summary>The first enabled camera tagged MainCamera on an active object, else any such camera.</summary>
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera c in all.ToArray())
                {
                    if (c == null)
                    {
                        all.Remove(c);
                        continue;
                    }
                    if (c.gameObject == null || !c.isActiveAndEnabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (any == null) any = c;
                }
                return any;
            }
        }

        /// <summary>Half the height of the view in world units.</summary>
        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }

        /// <summary>Width over height: the screen's unless set.</summary>
        public float aspect
        {
            get { return fixedAspect > 0f ? fixedAspect : (float)Screen.width / Screen.height; }
            set { fixedAspect = value; }
        }

        public Color backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        /// <summary>Pixel position (z: distance in front of the camera) to world position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = _orthographicSize;
            float halfWidth = halfHeight * aspect;
            var local = new Vector3(
                (position.x / Screen.width * 2f - 1f) * halfWidth,
                (position.y / Screen.height * 2f - 1f) * halfHeight,
                position.z);
            return transform.position + transform.rotation * local;
        }

        internal bool InView(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return Mathf.Abs(local.y) <= _orthographicSize && Mathf.Abs(local.x) <= _orthographicSize * aspect;
        }
    }
}
