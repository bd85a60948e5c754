// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, local and world pose, siblings, headless.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 _localPosition = Vector3.zero;
        [SerializeField] Quaternion _localRotation = Quaternion.identity;
        [SerializeField] Vector3 _localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform) return;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            var before = EngineLoop.ActiveStates(gameObject);
            var oldScene = root.gameObject.sceneData;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else gameObject.sceneData = oldScene;
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            EngineLoop.ApplyActivation(before);
        }

        internal void SetParentRaw(Transform p)
        {
            parentTransform = p;
            if (p != null) p.children.Add(this);
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public int GetSiblingIndex() { return parentTransform != null ? parentTransform.children.IndexOf(this) : EngineLoop.RootIndex(this); }

        public void SetSiblingIndex(int index)
        {
            // Unlike Unity, which reorders the scene's root objects, a transform with no parent
            // keeps its place here.
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        // ---- local pose ----
        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }

        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }

        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        // ---- world pose ----
        public Vector3 position
        {
            get { return parentTransform != null ? parentTransform.TransformPoint(_localPosition) : _localPosition; }
            set { _localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform != null ? parentTransform.rotation * _localRotation : _localRotation; }
            set { _localRotation = parentTransform != null ? Inverse(parentTransform.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = _localScale;
                return parentTransform != null ? Mul(parentTransform.lossyScale, s) : s;
            }
        }

        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        /// <summary>
        /// Unlike Unity, whose forward can also be set to turn the transform, this stub gives
        /// forward no setter.
        /// </summary>
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = _localRotation * Mul(_localScale, p) + _localPosition;
            return parentTransform != null ? parentTransform.TransformPoint(q) : q;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentTransform != null ? parentTransform.InverseTransformPoint(p) : p;
            Vector3 r = Inverse(_localRotation) * (q - _localPosition);
            return new Vector3(Div(r.x, _localScale.x), Div(r.y, _localScale.y), Div(r.z, _localScale.z));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Translate(Vector3 translation) { position += TransformDirection(translation); }

        public void Rotate(Vector3 eulers) { _localRotation = _localRotation * Quaternion.Euler(eulers); }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0f) return Quaternion.identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        [SerializeField] Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }

        public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }

        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }

        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        /// <summary>
        /// Unlike Unity, this ignores the anchors and the parent's pivot and is simply the x and y
        /// of localPosition, so the two agree only when the anchors sit on the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>The size: the parent's size times the anchors' spread plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = parent is RectTransform pr ? pr.rect.size : new Vector2(Screen.width, Screen.height);
                float w = parentSize.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x;
                float h = parentSize.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = parent is RectTransform pr ? pr.rect.size : new Vector2(Screen.width, Screen.height);
            Vector2 s = _sizeDelta;
            int i = (int)axis;
            float spread = i == 0 ? _anchorMax.x - _anchorMin.x : _anchorMax.y - _anchorMin.y;
            float value = size - (i == 0 ? parentSize.x : parentSize.y) * spread;
            _sizeDelta = i == 0 ? new Vector2(value, s.y) : new Vector2(s.x, value);
        }

    }
}
