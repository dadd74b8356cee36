// Stand-in for Unity's engine: the player loop. Keeps the live objects, runs the MonoBehaviour
// messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy ...) as Unity does,
// destroys at the frame's end and steps the frame clock.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        /// <summary>
        /// Every frame moves the game clock by a fixed one thirtieth of a second, passed to
        /// Time.Advance at each Step, where Unity's frame length follows the real time a frame
        /// took.
        /// </summary>
        public const double FrameTime = 1.0 / 30.0;

        private static readonly List<GameObject> s_Roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Live = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<float, Object>> s_TimedDestroys = new List<KeyValuePair<float, Object>>();
        private static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        internal static readonly List<Action> s_FrameTicks = new List<Action>();
        private static int s_Building;
        private static float s_FixedAccumulator;

        // While a hierarchy is being built (instantiated, loaded, or a scene built), no message runs.
        public static bool IsBuilding { get { return s_Building > 0; } }
        public static void BeginBuild() { s_Building++; }
        public static void EndBuild() { s_Building--; }

        // ---- roots and searches ----

        public static void AddRoot(GameObject go)
        {
            if (!s_Roots.Contains(go)) s_Roots.Add(go);
        }

        public static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

        public static GameObject[] Roots() { return s_Roots.ToArray(); }

        public static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject r in s_Roots)
            {
                if (r == go) return i;
                if (r.m_SceneHandle == go.m_SceneHandle) i++;
            }
            return -1;
        }

        public static void SetRootIndex(GameObject go, int index)
        {
            s_Roots.Remove(go);
            int seen = 0;
            for (int i = 0; i < s_Roots.Count; i++)
            {
                if (s_Roots[i].m_SceneHandle != go.m_SceneHandle) continue;
                if (seen == index)
                {
                    s_Roots.Insert(i, go);
                    return;
                }
                seen++;
            }
            s_Roots.Add(go);
        }

        public static IEnumerable<GameObject> LiveGameObjects(bool includeInactive)
        {
            foreach (GameObject root in Roots())
            {
                foreach (GameObject go in Walk(root, includeInactive)) yield return go;
            }
        }

        private static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf)) yield break;
            yield return go;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                foreach (GameObject g in Walk(child.m_GameObject, includeInactive)) yield return g;
            }
        }

        public static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
        {
            bool wantsObject = type == typeof(GameObject);
            foreach (GameObject go in LiveGameObjects(includeInactive))
            {
                if (wantsObject)
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        // ---- lifecycle ----

        // Brings a behaviour's Awake / OnEnable / OnDisable state in line with its object's activity and enabled flag.
        public static void Refresh(MonoBehaviour b)
        {
            if (ReferenceEquals(b, null) || b.m_Destroyed || s_Building > 0) return;
            GameObject go = b.m_GameObject;
            if (go == null || go.m_IsAsset) return;
            bool active = go.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Messages.Call(b, "Awake");
                if (b.m_Destroyed) return;
                active = go.activeInHierarchy;
            }
            bool enabled = active && b.m_Enabled && !b.m_Destroyed;
            if (enabled && !b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = true;
                if (!b.m_InLiveList)
                {
                    b.m_InLiveList = true;
                    s_Live.Add(b);
                }
                if (!b.m_Started && !b.m_InStartList)
                {
                    b.m_InStartList = true;
                    s_PendingStart.Add(b);
                }
                Messages.Call(b, "OnEnable");
            }
            else if (!enabled && b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Messages.Call(b, "OnDisable");
            }
            if (!active && b.m_CoroutineCount > 0) Coroutines.StopAll(b);
        }

        public static void RefreshTree(GameObject go)
        {
            if (s_Building > 0 || go.m_IsAsset || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                Refresh(c as MonoBehaviour);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                RefreshTree(child.m_GameObject);
            }
        }

        public static void SendToTree(GameObject go, string message)
        {
            if (go.m_IsAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.m_Awoken && !b.m_Destroyed) Messages.Call(b, message);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) SendToTree(child.m_GameObject, message);
        }

        // Calls a message on every live (awoken, not destroyed) behaviour.
        public static void SendToAll(string message, object arg)
        {
            foreach (GameObject go in LiveGameObjects(true))
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && b.m_Awoken && !b.m_Destroyed) Messages.Send(b, message, arg);
                }
            }
        }

        // ---- destruction ----

        public static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                s_TimedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
                return;
            }
            if (obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            s_DestroyQueue.Add(obj);
        }

        public static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    if (c.m_GameObject != null && !c.m_GameObject.m_Destroyed && c.m_GameObject.m_Transform == c)
                    {
                        Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                        return;
                    }
                    c.m_Destroyed = true;
                    return;
                }
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null) Retire(b, true);
                c.m_Destroyed = true;
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                c.OnRemoved();
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            var objects = new List<GameObject>();
            Collect(go, objects);
            foreach (GameObject g in objects) g.m_DestroyPending = true;
            // OnDisable for all first, then OnDestroy, as Unity does.
            foreach (GameObject g in objects)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && b.m_OnEnableCalled && !b.m_Destroyed)
                    {
                        b.m_OnEnableCalled = false;
                        Messages.Call(b, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in objects)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && !b.m_Destroyed) Retire(b, false);
                }
            }
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            RemoveRoot(go);
            foreach (GameObject g in objects)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!c.m_Destroyed)
                    {
                        c.m_Destroyed = true;
                        c.OnRemoved();
                    }
                }
                g.m_Destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Collect(child.m_GameObject, into);
        }

        // OnDisable (if wanted) and OnDestroy for a behaviour that is going away; stops its coroutines and invokes.
        private static void Retire(MonoBehaviour b, bool disable)
        {
            if (disable && b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Messages.Call(b, "OnDisable");
            }
            b.m_OnEnableCalled = false;
            if (b.m_CoroutineCount > 0) Coroutines.StopAll(b);
            Invoker.Cancel(b, null);
            if (b.m_Awoken) Messages.Call(b, "OnDestroy");
            b.m_Destroyed = true;
        }

        private static void RunDestroys()
        {
            for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
            {
                if (s_TimedDestroys[i].Key <= Time.time)
                {
                    Object o = s_TimedDestroys[i].Value;
                    s_TimedDestroys.RemoveAt(i);
                    if (!ReferenceEquals(o, null) && !o.m_Destroyed && !o.m_DestroyPending)
                    {
                        o.m_DestroyPending = true;
                        s_DestroyQueue.Add(o);
                    }
                }
            }
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        // ---- async operations ----

        public static void AddOperation(AsyncOperation op) { s_Operations.Add(op); }

        private static void RunOperations()
        {
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                if (!op.isDone)
                {
                    try { op.Poll(); }
                    catch (Exception e) { Debug.LogException(e); op.Finish(); }
                }
                if (op.isDone)
                {
                    s_Operations.Remove(op);
                    op.RaiseCompleted();
                }
            }
        }

        // ---- the frame ----

        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            SceneManager.RunPendingLoads();
            RunOperations();
            Canvas.UpdateRootCanvases();
            RunStarts();

            s_FixedAccumulator += Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                CallLive("FixedUpdate");
                Physics.RunTriggers();
            }
            CallLive("Update");
            Invoker.Run();
            Coroutines.RunFrame();
            foreach (Action tick in s_FrameTicks.ToArray())
            {
                try { tick(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            RunStarts();
            CallLive("LateUpdate");
            RunDestroys();
            Coroutines.RunEndOfFrame();
            RunDestroys();
            Input.EndFrame();
        }

        private static void RunStarts()
        {
            for (int guard = 0; guard < 100 && s_PendingStart.Count > 0; guard++)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    b.m_InStartList = false;
                    if (b.m_Started || b.m_Destroyed) continue;
                    if (!b.m_OnEnableCalled)
                    {
                        continue;
                    }
                    b.m_Started = true;
                    object r = Messages.Call(b, "Start");
                    System.Collections.IEnumerator routine = r as System.Collections.IEnumerator;
                    if (routine != null && !b.m_Destroyed) Coroutines.Start(b, routine, null);
                }
            }
        }

        private static void CallLive(string message)
        {
            MonoBehaviour[] batch = s_Live.ToArray();
            bool compact = false;
            foreach (MonoBehaviour b in batch)
            {
                if (b.m_Destroyed || !b.m_OnEnableCalled)
                {
                    compact = true;
                    continue;
                }
                if (!b.m_Started) continue;
                MethodInfo m = Messages.Find(b.GetType(), message);
                if (m != null) Messages.Invoke(b, m, null);
            }
            if (compact)
            {
                s_Live.RemoveAll(b =>
                {
                    bool gone = b.m_Destroyed || !b.m_OnEnableCalled;
                    if (gone) b.m_InLiveList = false;
                    return gone;
                });
            }
        }

        public static void Pause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        // A fresh start (EngineHost.Init): every object is destroyed (OnDisable, OnDestroy, as when a
        // scene goes, so static instances let go), then whatever is left of the old run is dropped.
        public static void Reset()
        {
            s_Building = 0;
            for (int pass = 0; pass < 5 && s_Roots.Count > 0; pass++)
            {
                foreach (GameObject root in Roots()) DestroyNow(root);
            }
            foreach (GameObject root in Roots()) root.m_Destroyed = true;
            s_Roots.Clear();
            s_Live.Clear();
            s_PendingStart.Clear();
            s_DestroyQueue.Clear();
            s_TimedDestroys.Clear();
            s_Operations.Clear();
            s_FrameTicks.Clear();
            s_FixedAccumulator = 0f;
            Coroutines.Reset();
            Invoker.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            SceneManagement.SceneManager.Reset();
            AssetStore.Reset();
            AssetBundle.Reset();
            Social.Reset();
        }

        // OnApplicationQuit to every live behaviour, then, as the player shuts down, every object is destroyed:
        // the scenes' objects first, the DontDestroyOnLoad ones last.
        public static void Quit()
        {
            SendToAll("OnApplicationQuit", null);
            foreach (GameObject root in Roots())
            {
                if (root.m_SceneHandle != SceneManager.DontDestroyOnLoadHandle) DestroyNow(root);
            }
            foreach (GameObject root in Roots()) DestroyNow(root);
        }
    }

    // Finds messages by name on a behaviour's type and its bases, private ones included, and calls them.
    internal static class Messages
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_CacheOneArg = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        public static MethodInfo Find(Type type, string name) { return Lookup(type, name, s_Cache, 0); }

        private static MethodInfo Lookup(Type type, string name, Dictionary<Type, Dictionary<string, MethodInfo>> cache, int parameters)
        {
            Dictionary<string, MethodInfo> byName;
            if (!cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                cache[type] = byName;
            }
            MethodInfo found;
            if (byName.TryGetValue(name, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            byName[name] = found;
            return found;
        }

        // Calls a parameterless message; returns what it returned (Start may be a coroutine).
        public static object Call(object b, string name)
        {
            MethodInfo m = Find(b.GetType(), name);
            return m != null ? Invoke(b, m, null) : null;
        }

        // Calls a message taking the value, or taking nothing; false if there is none.
        public static bool Send(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = Lookup(b.GetType(), name, s_CacheOneArg, 1);
            if (m != null)
            {
                Invoke(b, m, new[] { value });
                return true;
            }
            m = Find(b.GetType(), name);
            if (m != null)
            {
                Invoke(b, m, null);
                return true;
            }
            return false;
        }

        // Calls the named method with one argument or none (for StartCoroutine(string)).
        public static object Call(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = value != null ? Lookup(b.GetType(), name, s_CacheOneArg, 1) : null;
            if (m != null) return Invoke(b, m, new[] { value });
            m = Find(b.GetType(), name);
            return m != null ? Invoke(b, m, null) : null;
        }

        public static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    // MonoBehaviour.Invoke on the scaled game clock.
    internal static class Invoker
    {
        private class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public bool cancelled;
        }

        private static readonly List<Entry> s_Entries = new List<Entry>();

        public static void Add(MonoBehaviour owner, string method, float time)
        {
            s_Entries.Add(new Entry { owner = owner, method = method, due = Time.time + Math.Max(0f, time) });
        }

        public static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in s_Entries)
            {
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
            }
            s_Entries.RemoveAll(e => e.cancelled);
        }

        public static void Reset() { s_Entries.Clear(); }

        public static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (Entry e in s_Entries)
            {
                if (!e.cancelled && ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) return true;
            }
            return false;
        }

        public static void Run()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.cancelled || e.due > Time.time) continue;
                e.cancelled = true;
                if (e.owner.m_Destroyed) continue;
                MethodInfo m = Messages.Find(e.owner.GetType(), e.method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                Messages.Invoke(e.owner, m, null);
            }
            s_Entries.RemoveAll(e => e.cancelled);
        }
    }

    public class UnityException : SystemException
    {
        public UnityException(string message) : base(message) { }
    }
}
