// Stand-in for Unity's engine: the player's side that the host program drives (not a Unity API).
// The host sets the folders, names the scenes and builds them, steps frames and sends the
// application's pause, quit and key events.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Build-settings order: [0] the launcher scene, [1] the launch scene ...
        public static string[] Scenes { get; set; }

        // Builds the named scene's root objects; the old scene's objects (except DontDestroyOnLoad ones) are gone by then.
        public static Action<string> SceneBuilder { get; set; }

        // Maps an http(s) address the game uses to the one to call (the servers' stand-in); null leaves it as it is.
        public static Func<string, string> MapUrl { get; set; }

        // Set by Application.Quit (and Quit()).
        public static bool QuitRequested { get; internal set; }

        // Application.version and Application.identifier (the player settings' bundle version and id).
        public static string Version { get; set; } = "1.0";
        public static string Identifier { get; set; } = "com.company.product";

        // Raised at the start of Init, before the engine's own state is reset, so other stand-ins can reset theirs.
        internal static event Action Initializing;

        // Sets the folders and starts afresh: every object of an earlier run is destroyed, and the
        // clock, scenes, coroutines, invokes, input, loaded assets and PlayerPrefs start over.
        public static void Init(string assetsRoot, string persistentDataPath)
        {
            if (Initializing != null) Initializing();
            PlayerLoop.Reset();
            Application.s_AssetsRoot = Path.GetFullPath(assetsRoot);
            Application.s_PersistentDataPath = Path.GetFullPath(string.IsNullOrEmpty(persistentDataPath) ? ".save" : persistentDataPath);
            Directory.CreateDirectory(Application.s_PersistentDataPath);
            PlayerPrefs.Reset();
            QuitRequested = false;
        }

        // One frame of 1/30 s game time.
        public static void Step()
        {
            PlayerLoop.Step();
        }

        // Steps the frames that make up that much game time (at least one).
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / PlayerLoop.FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                PlayerLoop.Step();
            }
        }

        // OnApplicationPause(paused) to every live behaviour.
        public static void Pause(bool paused)
        {
            PlayerLoop.Pause(paused);
        }

        // OnApplicationQuit to every live behaviour, then all objects are destroyed (OnDisable, OnDestroy); PlayerPrefs are saved.
        public static void Quit()
        {
            PlayerLoop.Quit();
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        // A key (the device's back key is KeyCode.Escape) goes down in the next frame and up in the one after.
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        // All live root objects: every scene's and the DontDestroyOnLoad ones.
        public static IEnumerable<GameObject> RootObjects
        {
            get
            {
                foreach (GameObject go in PlayerLoop.Roots())
                {
                    if (!go.m_Destroyed) yield return go;
                }
            }
        }

        // Fills the component's empty serialized references with blank children, as the prefab loader does.
        public static void FillEmptyReferences(Component c)
        {
            if (ReferenceEquals(c, null)) return;
            Serializer.FillEmptyReferences(c);
        }
    }
}
