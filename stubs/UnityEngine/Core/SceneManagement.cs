// Stand-in for UnityEngine.SceneManagement (engine types Scene, SceneManager, LoadSceneMode): scenes by name; loading one makes an empty scene
// (or one filled by a stand-in-only SceneBuilders entry). Loads finish at EngineLoop.Step, one at a time in call order, as the engine's queue does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneManager.SceneData Data { get { return SceneManager.Get(m_Handle); } }

        public string name { get { return Data?.name; } }
        public string path { get { return Data?.path; } }
        public bool isLoaded { get { return Data != null && Data.isLoaded; } }

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return EngineLoop.s_GameObjects.Where(g => !g.m_Destroyed && g.m_Transform.m_Parent == null && g.m_SceneHandle == h).ToArray();
        }

        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object o) { return o is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal sealed class SceneData { public int handle; public string name, path; public bool isLoaded; }
        sealed class Pending { public AsyncOperation op; public string scene; public LoadSceneMode mode; public SceneData unload; }

        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Pending> s_Sync = new List<Pending>();
        static readonly List<Pending> s_Queue = new List<Pending>();
        static SceneData s_Active, s_DontDestroy, s_Building;
        static int s_NextHandle;

        /// <summary>Stand-in only: fills a scene with objects when it loads (key: scene name or path), called before sceneLoaded.</summary>
        public static Dictionary<string, Action<Scene>> SceneBuilders = new Dictionary<string, Action<Scene>>(StringComparer.OrdinalIgnoreCase);

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { ResetAll(); }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene(s_Active != null ? s_Active.handle : 0); }
        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index].handle); }
        public static Scene GetSceneByName(string name)
        {
            SceneData d = s_Loaded.FirstOrDefault(s => Matches(s, name));
            return new Scene(d != null ? d.handle : 0);
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData d = scene.Data;
            if (d == null || !d.isLoaded || d == s_DontDestroy) return false;
            SceneData old = s_Active;
            s_Active = d;
            if (old != d) activeSceneChanged?.Invoke(new Scene(old != null ? old.handle : 0), scene);
            return true;
        }

        /// <summary>Loads at the next frame (EngineLoop.Step), like the engine.</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { s_Sync.Add(new Pending { scene = sceneName, mode = mode }); }

        /// <summary>Reaches progress 0.9 on the next Step; is activated (isDone) on a later Step once allowSceneActivation is true.
        /// A load held at 0.9 holds every operation queued after it.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Pending p = new Pending { op = new AsyncOperation(), scene = sceneName, mode = mode };
            s_Queue.Add(p);
            return p.op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Unload(s_Loaded.FirstOrDefault(s => Matches(s, sceneName))); }

        static AsyncOperation Unload(SceneData d)
        {
            if (d == null || !s_Loaded.Contains(d)) throw new ArgumentException("Scene to unload is invalid");
            if (s_Loaded.Count <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + d.path + " is not supported.");
                return null;
            }
            Pending p = new Pending { op = new AsyncOperation(), unload = d };
            s_Queue.Add(p);
            return p.op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (Object.IsNull(go)) throw new ArgumentException("The GameObject is invalid");
            if (go.m_Transform.m_Parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            SceneData d = scene.Data;
            if (d == null || !d.isLoaded) throw new ArgumentException("The scene is invalid or not loaded");
            go.m_SceneHandle = d.handle;
        }

        // ---- stand-in internals ----
        internal static SceneData Get(int handle)
        {
            SceneData d;
            return s_Scenes.TryGetValue(handle, out d) ? d : null;
        }

        internal static int HandleForNewObject()
        {
            SceneData d = s_Building ?? s_Active;
            return d != null ? d.handle : 0;
        }

        internal static int DontDestroyHandle()
        {
            if (s_DontDestroy == null)
            {
                s_DontDestroy = new SceneData { handle = ++s_NextHandle, name = "DontDestroyOnLoad", path = "", isLoaded = true };
                s_Scenes[s_DontDestroy.handle] = s_DontDestroy;
            }
            return s_DontDestroy.handle;
        }

        static bool Matches(SceneData d, string s)
        {
            if (s == null) return false;
            return string.Equals(d.name, s, StringComparison.OrdinalIgnoreCase) || string.Equals(d.path, s, StringComparison.OrdinalIgnoreCase)
                || d.path.EndsWith("/" + s + ".unity", StringComparison.OrdinalIgnoreCase);
        }

        static SceneData NewScene(string nameOrPath)
        {
            string name = Path.GetFileNameWithoutExtension(nameOrPath);
            string path = nameOrPath.Contains("/") ? (nameOrPath.EndsWith(".unity") ? nameOrPath : nameOrPath + ".unity") : "Assets/Scenes/" + name + ".unity";
            SceneData d = new SceneData { handle = ++s_NextHandle, name = name, path = path };
            s_Scenes[d.handle] = d;
            return d;
        }

        static void DoLoad(string nameOrPath, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in s_Loaded.ToArray()) DoUnload(old);
            SceneData d = NewScene(nameOrPath);
            SceneData prev = s_Active;
            s_Loaded.Add(d);
            d.isLoaded = true;
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = d;
            Action<Scene> builder;
            if (SceneBuilders.TryGetValue(d.name, out builder) || SceneBuilders.TryGetValue(d.path, out builder) || SceneBuilders.TryGetValue(nameOrPath, out builder))
            {
                s_Building = d;
                try { builder(new Scene(d.handle)); }
                catch (Exception e) { EngineLoop.Report(e); }
                finally { s_Building = null; }
            }
            sceneLoaded?.Invoke(new Scene(d.handle), mode);
            if (prev != s_Active) activeSceneChanged?.Invoke(new Scene(prev != null ? prev.handle : 0), new Scene(s_Active.handle));
        }

        static void DoUnload(SceneData d)
        {
            Scene scene = new Scene(d.handle);
            foreach (GameObject g in scene.GetRootGameObjects())
                try { g.DestroyNow(); } catch (Exception e) { EngineLoop.Report(e); }
            d.isLoaded = false;
            s_Loaded.Remove(d);
            if (s_Active == d) s_Active = s_Loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(scene);
            s_Scenes.Remove(d.handle);
        }

        /// <summary>Called by EngineLoop.Step at the start of a frame.</summary>
        internal static void ProcessQueue()
        {
            Pending[] sync = s_Sync.ToArray();
            s_Sync.Clear();
            foreach (Pending p in sync) DoLoad(p.scene, p.mode);
            while (s_Queue.Count > 0)
            {
                Pending p = s_Queue[0];
                if (p.unload != null)
                {
                    if (s_Loaded.Contains(p.unload)) DoUnload(p.unload);
                }
                else
                {
                    if (p.op.progress < 0.9f) { p.op.progress = 0.9f; break; }
                    if (!p.op.allowSceneActivation) break;
                    DoLoad(p.scene, p.mode);
                }
                p.op.progress = 1f;
                p.op.isDone = true;
                s_Queue.Remove(p);
            }
        }

        internal static void ResetAll()
        {
            s_Scenes.Clear();
            s_Loaded.Clear();
            s_Sync.Clear();
            s_Queue.Clear();
            s_DontDestroy = s_Building = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            SceneBuilders.Clear();
            s_Active = NewScene("Untitled");
            s_Active.isLoaded = true;
            s_Loaded.Add(s_Active);
        }
    }
}
