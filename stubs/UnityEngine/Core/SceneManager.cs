// Stand-in for UnityEngine.SceneManagement: a build list registered in code (EngineLoop.AddScene), single/additive and async loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool loaded;
        public int handle;
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public int buildIndex { get { return data != null ? data.buildIndex : -1; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public bool IsValid() { return data != null; }

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return EngineLoop.AllGameObjects().Where(g => g.transform.parent == null && g.sceneData == d).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return data != null ? data.handle : 0; }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> buildList = new List<KeyValuePair<string, Action>>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<KeyValuePair<AsyncOperation, Action>> pending = new List<KeyValuePair<AsyncOperation, Action>>();
        static SceneData active;
        static SceneData building;
        static int nextHandle = 1;
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true, handle = -1 };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData TargetSceneForNewObjects
        {
            get
            {
                if (building != null) return building;
                if (active == null) active = NewScene("Untitled", -1);
                return active;
            }
        }

        /// <summary>Adds a scene to the build list (its index is the order of adding); build creates its objects.</summary>
        internal static void AddScene(string name, Action build) { buildList.Add(new KeyValuePair<string, Action>(name, build)); }

        public static int sceneCount { get { return loaded.Count; } }

        public static Scene GetActiveScene()
        {
            if (active == null) active = NewScene("Untitled", -1);
            return new Scene(active);
        }

        public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }

        public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(s => s.name == name)); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName) { LoadScene(IndexOf(sceneName), LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = Queue(sceneBuildIndex, mode);
            if (op != null) op.progress = 0.9f;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(sceneBuildIndex, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(IndexOf(sceneName), mode); }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return Unload(loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex)); }

        static int IndexOf(string name)
        {
            int i = buildList.FindIndex(s => s.Key == name || s.Key.EndsWith("/" + name));
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        static AsyncOperation Queue(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= buildList.Count)
            {
                if (index >= 0) Debug.LogError("Scene with build index " + index + " couldn't be loaded");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => Load(index, mode)));
            return op;
        }

        static AsyncOperation Unload(SceneData data)
        {
            if (data == null || !data.loaded) return null;
            var op = new AsyncOperation();
            op.progress = 0.9f;
            pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => UnloadNow(data)));
            return op;
        }

        static SceneData NewScene(string name, int index)
        {
            var d = new SceneData { name = name, buildIndex = index, loaded = true, handle = nextHandle++ };
            loaded.Add(d);
            return d;
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in loaded.ToList()) UnloadNow(s);
            SceneData d = NewScene(buildList[index].Key, index);
            if (mode == LoadSceneMode.Single || active == null)
            {
                SceneData old = active;
                active = d;
                activeSceneChanged?.Invoke(new Scene(old), new Scene(d));
            }
            SceneData outer = building;
            building = d;
            try { EngineLoop.Build(buildList[index].Value); }
            catch (Exception ex) { EngineLoop.Report(ex, null, "building scene " + d.name); }
            finally { building = outer; }
            sceneLoaded?.Invoke(new Scene(d), mode);
        }

        static void UnloadNow(SceneData d)
        {
            if (!d.loaded) return;
            foreach (GameObject g in new Scene(d).GetRootGameObjects()) EngineLoop.DestroyNow(g);
            d.loaded = false;
            loaded.Remove(d);
            if (active == d)
            {
                active = loaded.FirstOrDefault();
                activeSceneChanged?.Invoke(new Scene(d), new Scene(active));
            }
            sceneUnloaded?.Invoke(new Scene(d));
        }

        /// <summary>End of frame: async loads advance; ready ones (and every LoadScene) complete.</summary>
        internal static void ProcessLoads()
        {
            foreach (var p in pending.ToList())
            {
                AsyncOperation op = p.Key;
                if (op.progress < 0.9f)
                {
                    // Each end-of-frame pass adds 0.3, so an async load that starts at 0 reaches
                    // 0.9 after three passes (0.3, 0.6, 0.9) and completes on the fourth if
                    // allowSceneActivation is true, while LoadScene starts at 0.9 and completes on
                    // the first pass; this fixed pace belongs to the stub, as Unity's progress
                    // follows the real loading work.
                    op.progress = Math.Min(0.9f, op.progress + 0.3f);
                    continue;
                }
                if (!op.allowSceneActivation) continue;
                pending.Remove(p);
                p.Value();
                op.Finish();
            }
        }

        internal static void Reset()
        {
            buildList.Clear();
            loaded.Clear();
            pending.Clear();
            active = null;
            building = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
