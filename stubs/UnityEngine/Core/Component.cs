// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke), headless.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go?.transform; } }

        public override string name
        {
            get { return go != null ? go.name : base.name; }
            set { if (go != null) go.name = value; else base.name = value; }
        }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public T[] GetComponents<T>() { return go.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

        public void GetComponentsInChildren<T>(List<T> results) { go.GetComponentsInChildren(results); }

        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        internal virtual bool IsEnabledSelf { get { return true; } }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                // A set on a destroyed Behaviour is ignored here; Unity throws a
                // MissingReferenceException.
                if (_enabled == value || destroyed) return;
                _enabled = value;
                if (go != null && go.activeInHierarchy && !EngineLoop.IsDeferred(this))
                {
                    if (value) EngineLoop.Enable(this);
                    else EngineLoop.Disable(this);
                }
            }
        }

        internal void SetEnabledRaw(bool value) { _enabled = value; }

        public bool isActiveAndEnabled { get { return !destroyed && _enabled && go != null && go.activeInHierarchy; } }

        internal override bool IsEnabledSelf { get { return _enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
    }
}
