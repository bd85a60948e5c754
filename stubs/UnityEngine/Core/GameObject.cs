// Stand-in for UnityEngine.GameObject: components, active state, tags, layers, scenes and Find, headless.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneManagement.SceneData sceneData;
        bool active = true;
        internal bool isPrefabRoot;

        /// <summary>A prefab's objects are assets: they never run and no scene query finds them.</summary>
        internal bool IsAsset
        {
            get
            {
                Transform t = components.Count > 0 ? transform : null;
                return t != null && t.root.gameObject.isPrefabRoot;
            }
        }

        /// <summary>
        /// Any int is accepted here, whereas Unity's layer setter rejects values outside 0 to 31
        /// with an error.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string can be assigned as a tag in this stub, while Unity throws for a tag that is
        /// not defined in the tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneData = SceneManager.TargetSceneForNewObjects;
            EngineLoop.Register(this);
            AddComponentInternal(typeof(Transform));
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool bare)
        {
            this.name = name;
            sceneData = SceneManager.TargetSceneForNewObjects;
            EngineLoop.Register(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            var before = EngineLoop.ActiveStates(this);
            active = value;
            EngineLoop.ApplyActivation(before);
        }

        internal void SetActiveRaw(bool value) { active = value; }

        internal void MoveToScene(SceneData data)
        {
            if (data == null) return;
            sceneData = data;
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(Canvas))
            {
                EnsureRectTransform();
                if (type == typeof(RectTransform)) return transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc._type0, rc._type1, rc._type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
                    else if (req == typeof(RectTransform)) EnsureRectTransform();
            Component c = AddComponentInternal(type);
            Serializer.FillEmpty(c);
            EngineLoop.Added(c);
            return c;
        }

        /// <summary>UI objects hold a RectTransform in place of the Transform, as Unity swaps them.</summary>
        void EnsureRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform) return;
            var rt = new RectTransform();
            rt.go = this;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (Transform c in rt.children) c.parentTransform = rt;
            components[0] = rt;
            EngineLoop.Register(rt);
            old.destroyed = true;
        }

        internal Component AddComponentInternal(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            EngineLoop.Register(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return Own(typeof(T)).Cast<T>().ToArray(); }

        internal IEnumerable<Component> Own(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToList(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type, bool includeInactive) { return InChildren(type, includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren<T>(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(InChildren(typeof(T), includeInactive).Cast<T>());
        }

        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            Collect(this, type, includeInactive, result);
            return result;
        }

        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            result.AddRange(go.Own(type));
            foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, type, includeInactive, result);
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool any = false;
            foreach (Component c in components.ToList())
                if (!c.destroyed && EngineLoop.Call(c, methodName, value)) any = true;
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            string[] parts = path.Split('/');
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that no object carries simply gives null here, even if it was never defined;
            // Unity throws for an undefined tag and returns null only for a defined tag that no
            // active object has.
            return EngineLoop.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
    }
}
