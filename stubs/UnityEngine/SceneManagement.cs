// Stand-in for Unity's engine: UnityEngine.SceneManagement. Scenes are built by the host
// (EngineHost.SceneBuilder) from the names in EngineHost.Scenes (the build settings' order).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    /// <summary>
    /// Unity's Scene also offers buildIndex, path, isLoaded, IsValid, rootCount and
    /// GetRootGameObjects, but this stub gives only name and equality by handle.
    /// </summary>
    public struct Scene
    {
        internal int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        private SceneManager.Record Data { get { return SceneManager.Find(m_Handle); } }
        public string name { get { SceneManager.Record r = Data; return r != null ? r.name : null; } }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal class Record
        {
            public int handle;
            public string name;
            public string path;
            public int buildIndex;
            public bool loaded;
        }

        internal const int DontDestroyOnLoadHandle = -1;

        private static readonly List<Record> s_Scenes = new List<Record>();
        private static readonly Queue<KeyValuePair<Record, LoadSceneMode>> s_Pending = new Queue<KeyValuePair<Record, LoadSceneMode>>();
        private static readonly Record s_DontDestroy = new Record { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", path = string.Empty, buildIndex = -1, loaded = true };
        private static int s_NextHandle = 1;
        private static int s_Active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static int ActiveSceneHandle
        {
            get
            {
                if (s_Active == 0)
                {
                    // Unity always has a scene open; before the first load it is an empty, unnamed one.
                    Record r = new Record { handle = s_NextHandle++, name = string.Empty, path = string.Empty, buildIndex = -1, loaded = true };
                    s_Scenes.Add(r);
                    s_Active = r.handle;
                }
                return s_Active;
            }
        }

        internal static Record Find(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return s_DontDestroy;
            foreach (Record r in s_Scenes)
            {
                if (r.handle == handle) return r;
            }
            return null;
        }

        internal static Scene SceneFromHandle(int handle) { return new Scene(handle); }

        public static int sceneCount
        {
            get
            {
                int n = 0;
                foreach (Record r in s_Scenes) if (r.loaded) n++;
                return n;
            }
        }

        public static Scene GetActiveScene() { return new Scene(ActiveSceneHandle); }

        public static bool SetActiveScene(Scene scene)
        {
            Record r = Find(scene.m_Handle);
            if (r == null || !r.loaded || r == s_DontDestroy)
            {
                Debug.LogError("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
                return false;
            }
            Scene previous = GetActiveScene();
            s_Active = r.handle;
            if (activeSceneChanged != null) activeSceneChanged(previous, scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (Record r in s_Scenes)
            {
                if (r.loaded && (r.name == name || r.path == name)) return new Scene(r.handle);
            }
            return new Scene(0);
        }

        // A scene of the build settings (by index, name or path) or of a loaded scene bundle; null if there is none.
        private static Record Resolve(string nameOrPath, int buildIndex)
        {
            string[] names = EngineHost.Scenes ?? new string[0];
            if (nameOrPath == null)
            {
                if (buildIndex < 0 || buildIndex >= names.Length)
                {
                    Debug.LogError("Scene with build index: " + buildIndex + " couldn't be loaded because it has not been added to the build settings scenes list");
                    return null;
                }
                return new Record { name = names[buildIndex], path = names[buildIndex], buildIndex = buildIndex };
            }
            string name = Path.GetFileNameWithoutExtension(nameOrPath.Replace('\\', '/'));
            int index = Array.IndexOf(names, name);
            if (index < 0 && !AssetBundle.HoldsScene(nameOrPath))
            {
                Debug.LogError("Scene '" + nameOrPath + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            return new Record { name = name, path = nameOrPath, buildIndex = index };
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Record r = Resolve(sceneName, -1);
            if (r != null) s_Pending.Enqueue(new KeyValuePair<Record, LoadSceneMode>(r, mode));
        }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Record r = Resolve(null, sceneBuildIndex);
            if (r != null) s_Pending.Enqueue(new KeyValuePair<Record, LoadSceneMode>(r, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Record r = Resolve(sceneName, -1);
            return r != null ? new SceneLoadOperation(r, mode) : null;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            Record r = Resolve(null, sceneBuildIndex);
            return r != null ? new SceneLoadOperation(r, mode) : null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            Record r = Find(scene.m_Handle);
            if (r == null || !r.loaded || r == s_DontDestroy)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            if (sceneCount <= 1)
            {
                Debug.LogError("Unloading the last loaded scene " + r.name + ", is not supported.");
                return null;
            }
            return new SceneUnloadOperation(r);
        }

        private class SceneLoadOperation : AsyncOperation
        {
            private readonly Record m_Record;
            private readonly LoadSceneMode m_Mode;
            private int m_Frames;

            public SceneLoadOperation(Record record, LoadSceneMode mode) : base(true)
            {
                m_Record = record;
                m_Mode = mode;
            }

            /// <summary>
            /// Progress here follows a fixed count of polls: 0.5 on the first and 0.9 from the
            /// second. Unity's progress tracks the actual loading work instead, though both hold at
            /// 0.9 while allowSceneActivation is false.
            /// </summary>
            internal override void Poll()
            {
                // Loaded in the background for a frame, then held at 0.9 until activation is allowed.
                if (m_Frames++ < 1)
                {
                    m_Progress = 0.5f;
                    return;
                }
                m_Progress = 0.9f;
                if (!allowSceneActivation) return;
                Load(m_Record, m_Mode);
                Finish();
            }
        }

        private class SceneUnloadOperation : AsyncOperation
        {
            private readonly Record m_Record;

            public SceneUnloadOperation(Record record) : base(true) { m_Record = record; }

            internal override void Poll()
            {
                Unload(m_Record);
                Finish();
            }
        }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_Active = 0;
        }

        internal static void RunPendingLoads()
        {
            // Loads asked for while these load (from Awake, say) wait for the next frame, as in Unity.
            for (int n = s_Pending.Count; n > 0; n--)
            {
                KeyValuePair<Record, LoadSceneMode> p = s_Pending.Dequeue();
                Load(p.Key, p.Value);
            }
        }

        private static void Unload(Record r)
        {
            if (!r.loaded) return;
            foreach (GameObject go in PlayerLoop.Roots())
            {
                if (go.m_SceneHandle == r.handle) PlayerLoop.DestroyNow(go);
            }
            r.loaded = false;
            s_Scenes.Remove(r);
            if (s_Active == r.handle)
            {
                s_Active = 0;
                foreach (Record other in s_Scenes)
                {
                    if (other.loaded)
                    {
                        s_Active = other.handle;
                        break;
                    }
                }
            }
            if (sceneUnloaded != null) sceneUnloaded(new Scene(r.handle));
        }

        private static void Load(Record template, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Record old in s_Scenes.ToArray()) Unload(old);
            }
            var r = new Record { handle = s_NextHandle++, name = template.name, path = template.path, buildIndex = template.buildIndex, loaded = true };
            s_Scenes.Add(r);
            int previousActive = s_Active;
            // The new scene's objects are made in it; an additive load keeps the active scene afterwards.
            s_Active = r.handle;
            PlayerLoop.BeginBuild();
            try
            {
                if (EngineHost.SceneBuilder != null) EngineHost.SceneBuilder(r.name);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                PlayerLoop.EndBuild();
            }
            if (mode == LoadSceneMode.Additive && previousActive != 0) s_Active = previousActive;
            foreach (GameObject go in PlayerLoop.Roots())
            {
                if (go.m_SceneHandle == r.handle) PlayerLoop.RefreshTree(go);
            }
            Time.LevelLoaded();
            if (sceneLoaded != null) sceneLoaded(new Scene(r.handle), mode);
            PlayerLoop.SendToAll("OnLevelWasLoaded", r.buildIndex);
        }
    }
}
