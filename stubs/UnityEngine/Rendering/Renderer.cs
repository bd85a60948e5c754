// Stand-in for UnityEngine.Renderer and SpriteRenderer: the settings the game sets and reads back, and visibility to the main camera.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Draws nothing. A renderer counts as visible while it is enabled on an active object whose
    /// position lies in the main camera's view; OnBecameVisible / OnBecameInvisible are sent to the
    /// object's scripts when that changes (checked once a frame).
    /// </summary>
    public class Renderer : Component
    {
        static readonly List<Renderer> all = new List<Renderer>();

        [SerializeField] bool _enabled = true;

        bool visible;

        static Renderer()
        {
            EngineLoop.AfterUpdate += UpdateVisibility;
            EngineLoop.Resetting += () => all.Clear();
        }

        public Renderer()
        {
            all.Add(this);
        }

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        static void UpdateVisibility()
        {
            Camera cam = Camera.main;
            foreach (Renderer r in all.ToArray())
            {
                if (r == null)
                {
                    all.Remove(r);
                    continue;
                }
                if (r.gameObject == null) continue;
                bool now = r._enabled && r.gameObject.activeInHierarchy && cam != null && cam.InView(r.transform.position);
                if (now == r.visible) continue;
                r.visible = now;
                r.gameObject.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] Color _color = Color.white;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
