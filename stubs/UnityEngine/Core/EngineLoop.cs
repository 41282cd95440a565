// Stand-in only (no Unity counterpart): the frame loop that the host and the tests drive, and the lifecycle messages it sends (found by reflection, cached per type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();   // by DefaultExecutionOrder, then creation
        internal static readonly List<Object> s_Assets = new List<Object>();
        internal static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();

        /// <summary>Exceptions thrown by lifecycle messages and coroutines (logged and swallowed, as the engine does). Cleared by Reset.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one frame: scene loads, Start, FixedUpdate (fixed steps), Update, coroutines, LateUpdate, end-of-frame coroutines, destroys.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.BeginFrame(deltaTime);
            SceneManager.ProcessQueue();
            StartPass();
            Time.s_FixedAccum += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && Time.s_FixedAccum >= Time.fixedDeltaTime)
            {
                Time.s_FixedAccum -= Time.fixedDeltaTime;
                Time.s_InFixed = true;
                try { Pass("FixedUpdate"); } finally { Time.s_InFixed = false; }
            }
            Pass("Update");
            Coroutines.Pass(false);
            Pass("LateUpdate");
            Coroutines.Pass(true);
            ProcessDestroys();
            Input.EndFrame();
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
        }

        /// <summary>Destroys every object and clears scenes (a fresh empty active scene), scene callbacks and builders, coroutines, Time, Input, Screen, Cursor, the quit flag and the Resources cache.</summary>
        public static void Reset()
        {
            foreach (GameObject g in s_GameObjects.ToArray())
                if (!g.m_Destroyed && g.m_Transform.m_Parent == null)
                    try { g.DestroyNow(); } catch (Exception e) { Report(e); }
            s_GameObjects.Clear();
            s_Components.Clear();
            s_Assets.Clear();
            s_PendingDestroy.Clear();
            Coroutines.s_All.Clear();
            SceneManager.ResetAll();
            Time.ResetAll();
            Input.ResetAll();
            Screen.ResetAll();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Application.quitRequested = false;
            Resources.ClearCache();
            Shader.ResetGlobals();
            RenderTexture.active = null;
            Rewired.ReInput.Reset();
            I2.Loc.LocalizationManager.Reset();
            AkSoundEngine.ResetStandIn();
            Exceptions.Clear();
        }

        /// <summary>Sends OnApplicationFocus(focus) to the active, enabled components.</summary>
        public static void SetApplicationFocus(bool focus)
        {
            foreach (Component c in s_Components.ToArray())
                if (!c.m_Destroyed && c.m_Awoken && IsOn(c)) Send(c, "OnApplicationFocus", focus);
        }

        /// <summary>Sends a message the engine sends itself (OnCollisionEnter(Collision), OnTriggerExit(Collider), OnMouseDown() ...) to the object's active, enabled components that have it.</summary>
        public static void SendMessage(GameObject go, string message, object arg = null)
        {
            Type[] args = arg == null ? Type.EmptyTypes : new[] { arg.GetType() };
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_Awoken || !IsOn(c)) continue;
                MethodInfo m = null;
                for (Type t = c.GetType(); m == null && t != null && t != typeof(Object); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (m == null) continue;
                try { m.Invoke(c, arg == null ? null : new[] { arg }); }
                catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            }
        }

        /// <summary>Calls the static methods marked [RuntimeInitializeOnLoadMethod] in the given assemblies (the engine does this at start-up).</summary>
        public static void RunRuntimeInitializeMethods(params Assembly[] assemblies)
        {
            foreach (Assembly a in assemblies)
                foreach (Type t in a.GetTypes())
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                            try { m.Invoke(null, null); } catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        // ---- registry and lifecycle ----
        static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();
        static int Order(Type t)
        {
            int o;
            if (!s_Order.TryGetValue(t, out o))
            {
                DefaultExecutionOrder a = (DefaultExecutionOrder)Attribute.GetCustomAttribute(t, typeof(DefaultExecutionOrder), true);
                s_Order[t] = o = a != null ? a.order : 0;
            }
            return o;
        }

        internal static void RegisterComponent(Component c)
        {
            int o = Order(c.GetType()), i = s_Components.Count;
            while (i > 0 && Order(s_Components[i - 1].GetType()) > o) i--;
            s_Components.Insert(i, c);
        }

        internal static void AssetCreated(Object o)
        {
            s_Assets.Add(o);
            if (o is ScriptableObject) { Send(o, "Awake"); Send(o, "OnEnable"); }
        }

        static bool IsOn(Component c)
        {
            return c.m_GameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        /// <summary>Awake (once), then OnEnable if the component is on.</summary>
        internal static void Wake(Component c)
        {
            if (!c.m_Awoken) { c.m_Awoken = true; Send(c, "Awake"); }
            if (!c.m_Destroyed && !c.m_EnabledCalled && IsOn(c)) { c.m_EnabledCalled = true; Send(c, "OnEnable"); }
        }

        /// <summary>The object became active in the hierarchy: wake its components and its active children.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_Destroyed) Wake(c);
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_ActiveSelf && !t.m_GameObject.m_Destroyed && go.activeInHierarchy) Activate(t.m_GameObject);
        }

        /// <summary>The object became inactive in the hierarchy: OnDisable and stopped coroutines, down the tree.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_EnabledCalled) { c.m_EnabledCalled = false; Send(c, "OnDisable"); }
                Coroutines.StopAll(c);
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_ActiveSelf && !t.m_GameObject.m_Destroyed) Deactivate(t.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null || b.m_GameObject.m_IsTemplate || !b.m_Awoken) return;
            if (b.enabled && !b.m_EnabledCalled && b.m_GameObject.activeInHierarchy) { b.m_EnabledCalled = true; Send(b, "OnEnable"); }
            else if (!b.enabled && b.m_EnabledCalled) { b.m_EnabledCalled = false; Send(b, "OnDisable"); }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.m_EnabledCalled) { c.m_EnabledCalled = false; Send(c, "OnDisable"); }
            if (c.m_Awoken && !c.m_GameObject.m_IsTemplate) Send(c, "OnDestroy");
            Coroutines.StopAll(c);
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }

        internal static void StopCoroutines(Component c) { Coroutines.StopAll(c); }

        static void StartPass()
        {
            foreach (Component c in s_Components.ToArray())
                if (!c.m_Destroyed && !c.m_Started && c.m_Awoken && IsOn(c)) { c.m_Started = true; Send(c, "Start"); }
        }

        static void Pass(string message)
        {
            foreach (Component c in s_Components.ToArray())
                if (!c.m_Destroyed && c.m_Started && Message(c.GetType(), message) != null && IsOn(c)) Send(c, message);
        }

        static void ProcessDestroys()
        {
            float now = Time.time;
            List<KeyValuePair<Object, float>> due = s_PendingDestroy.Where(p => p.Value <= now).ToList();
            s_PendingDestroy.RemoveAll(p => p.Value <= now);
            foreach (KeyValuePair<Object, float> p in due)
                if (!Object.IsNull(p.Key)) p.Key.DestroyNow();
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The message method of a type: any access, declared on the type or a base class (the most derived wins).</summary>
        static MethodInfo Message(Type type, string name)
        {
            MethodInfo m;
            if (s_Messages.TryGetValue((type, name), out m)) return m;
            Type[] args = name == "OnApplicationFocus" || name == "OnApplicationPause" ? new[] { typeof(bool) } : Type.EmptyTypes;
            for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            s_Messages[(type, name)] = m;
            return m;
        }

        /// <summary>Sends a message if the object has it; an IEnumerator result (e.g. IEnumerator Start) runs as a coroutine.</summary>
        internal static void Send(Object target, string name, object arg = null)
        {
            MethodInfo m = Message(target.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, arg == null ? null : new[] { arg });
                if (r is IEnumerator e && target is MonoBehaviour mb && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }
    }
}
