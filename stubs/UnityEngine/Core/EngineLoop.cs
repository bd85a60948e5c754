// Stand-in for Unity's player loop: the frame loop that the start and the tests drive, with object lifecycle and callbacks by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;

        public static event Action BeforeFrame;
        public static event Action FixedStep;
        public static event Action AfterUpdate;
        public static event Action Resetting;

        /// <summary>Exceptions thrown by the game's callbacks (printed to stderr as well).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static List<Component> deferred;
        internal enum Phase { Other, Update, EndOfFrame }
        internal static Phase phase;

        class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        // ---- registry ----
        internal static void Register(GameObject go) { gameObjects.Add(go); }

        internal static void Register(Component c) { components.Add(c); }

        internal static IEnumerable<GameObject> AllGameObjects() { return gameObjects.Where(g => !g.destroyed && !g.IsAsset).ToList(); }

        internal static IEnumerable<Component> AllComponents() { return components.Where(c => !c.destroyed && !c.gameObject.IsAsset).ToList(); }

        internal static int RootIndex(Transform t)
        {
            return gameObjects.Where(g => !g.destroyed && g.transform.parent == null && g.sceneData == t.gameObject.sceneData).ToList().IndexOf(t.gameObject);
        }

        /// <summary>Adds a scene to the build list: its build index is the order of adding; build creates its objects.</summary>
        public static void AddScene(string name, Action build) { SceneManager.AddScene(name, build); }

        // ---- lifecycle ----
        /// <summary>Creates objects the way a scene load does: every Awake/OnEnable runs after the whole build.</summary>
        public static void Build(Action build)
        {
            bool outer = deferred == null;
            if (outer) deferred = new List<Component>();
            try { build(); }
            finally
            {
                if (outer)
                {
                    var list = deferred;
                    deferred = null;
                    foreach (Component c in list)
                        if (!c.destroyed && c.gameObject.activeInHierarchy) Activate(c);
                }
            }
        }

        internal static bool IsDeferred(Component c) { return deferred != null && deferred.Contains(c); }

        internal static void Added(Component c)
        {
            if (deferred != null) { deferred.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            if (c.gameObject.IsAsset) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake", null);
            }
            if (!c.destroyed && c.IsEnabledSelf && c.gameObject.activeInHierarchy) Call(c, "OnEnable", null);
        }

        internal static void Enable(Behaviour b)
        {
            if (!b.awoken) { Activate(b); return; }
            Call(b, "OnEnable", null);
        }

        internal static void Disable(Behaviour b) { if (b.awoken) Call(b, "OnDisable", null); }

        internal sealed class Snapshot
        {
            public GameObject root;
            public HashSet<GameObject> active = new HashSet<GameObject>();
        }

        internal static Snapshot ActiveStates(GameObject root)
        {
            var snap = new Snapshot { root = root };
            foreach (Transform t in root.InChildren(typeof(Transform), true).Cast<Transform>())
                if (t.gameObject.activeInHierarchy) snap.active.Add(t.gameObject);
            return snap;
        }

        internal static void ApplyActivation(Snapshot before)
        {
            foreach (Transform t in before.root.InChildren(typeof(Transform), true).Cast<Transform>().ToList())
            {
                GameObject g = t.gameObject;
                bool was = before.active.Contains(g), now = g.activeInHierarchy;
                if (was == now) continue;
                foreach (Component c in g.components.ToList())
                {
                    if (c.destroyed || IsDeferred(c)) continue;
                    if (now) Activate(c);
                    else
                    {
                        if (c.awoken && c.IsEnabledSelf) Call(c, "OnDisable", null);
                        if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj.destroyPending && t <= 0f) return;
            if (t <= 0f) obj.destroyPending = true;
            destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform tr) DestroyTree(tr.gameObject);
            else if (obj is Component c) DestroyComponent(c, c.gameObject.activeInHierarchy);
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            Transform p = go.transform.parent;
            var all = go.InChildren(typeof(Transform), true).Cast<Transform>().Select(t => t.gameObject).ToList();
            foreach (GameObject g in all)
            {
                bool a = g.activeInHierarchy;
                foreach (Component c in g.components.ToList())
                    if (!c.destroyed && c.awoken && c.IsEnabledSelf && a) Call(c, "OnDisable", null);
            }
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToList()) DestroyComponent(c, false);
            if (p != null) p.children.RemoveAll(t => t.gameObject == go);
            foreach (GameObject g in all) g.destroyed = true;
        }

        static void DestroyComponent(Component c, bool callDisable)
        {
            if (c.destroyed) return;
            if (callDisable && c.awoken && c.IsEnabledSelf) Call(c, "OnDisable", null);
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); CancelInvoke(mb, null); }
            if (c.awoken) Call(c, "OnDestroy", null);
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        // ---- callbacks by name ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo m;
            if (methods.TryGetValue((type, name), out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a method by name (private too) with no argument or the one given; a returned IEnumerator runs as a coroutine.</summary>
        internal static bool Call(Component c, string name, object arg)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return false;
            try
            {
                object r = m.Invoke(c, ps.Length == 1 ? new[] { arg } : null);
                // Here an IEnumerator returned by any callback found by name, Update and OnEnable
                // included, is started as a coroutine, while Unity runs only some messages, Start
                // among them, that way.
                if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb) Coroutines.Start(mb, e);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex, c, name); }
            return true;
        }

        internal static void Report(Exception ex, Object context, string where)
        {
            Errors.Add(ex);
            Console.Error.WriteLine("Exception in " + (context != null ? context.GetType().Name + "." : "") + where + ": " + ex);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
        }

        // ---- the frame ----
        public static void Step()
        {
            phase = Phase.Other;
            Safe(BeforeFrame, "BeforeFrame");
            Time.Advance(FrameTime);
            foreach (Component c in AllComponents())
            {
                if (c.started || c.destroyed || !c.awoken || !c.IsEnabledSelf || !c.gameObject.activeInHierarchy) continue;
                c.started = true;
                Call(c, "Start", null);
            }
            while (Time.NextFixedStep())
            {
                ForEachActive("FixedUpdate");
                Coroutines.ResumeFixed();
                Safe(FixedStep, "FixedStep");
                Time.EndFixedStep();
            }
            phase = Phase.Update;
            ForEachActive("Update");
            Coroutines.ResumeUpdate();
            foreach (InvokeEntry i in invokes.Where(x => x.time <= Time.time).OrderBy(x => x.time).ToList())
            {
                if (i.repeat >= 0f) i.time += Math.Max(i.repeat, 0.0001f);
                else invokes.Remove(i);
                if (!Object.IsNull(i.target)) Call(i.target, i.method, null);
            }
            Safe(AfterUpdate, "AfterUpdate");
            ForEachActive("LateUpdate");
            // This stub calls OnGUI once per frame with no event, while Unity calls it once per
            // GUI event, so usually several times a frame, for layout and repaint among others.
            ForEachActive("OnGUI");
            phase = Phase.EndOfFrame;
            Coroutines.ResumeEndOfFrame();
            phase = Phase.Other;
            // Objects passed to Destroy are removed here, after LateUpdate, OnGUI and the
            // WaitForEndOfFrame coroutines, so those coroutines still see objects destroyed
            // earlier in the frame; Unity removes them after the current update loop and before
            // rendering, so an end-of-frame coroutine there finds them already gone.
            foreach (var d in destroys.Where(x => x.Value <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
            SceneManager.ProcessLoads();
            gameObjects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            Time.frameCount++;
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Reset()
        {
            foreach (GameObject g in gameObjects.ToList())
                if (!g.destroyed && g.components.Count > 0 && g.transform.parent == null) DestroyNow(g);
            foreach (GameObject g in gameObjects) g.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            gameObjects.Clear();
            components.Clear();
            destroys.Clear();
            invokes.Clear();
            Errors.Clear();
            deferred = null;
            Coroutines.Clear();
            Time.Reset();
            SceneManager.Reset();
            Resetting?.Invoke();
        }

        static void ForEachActive(string name)
        {
            foreach (Component c in AllComponents())
                if (c.started && !c.destroyed && c.IsEnabledSelf && c.gameObject.activeInHierarchy) Call(c, name, null);
        }

        static void Safe(Action hook, string name)
        {
            if (hook == null) return;
            try { hook(); }
            catch (Exception ex) { Report(ex, null, name); }
        }
    }
}
