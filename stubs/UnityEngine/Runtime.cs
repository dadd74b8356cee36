// Stand-in for Unity's engine: the player's runtime services — Time (the frame clock the host
// steps), Application, Screen, Input, SystemInfo, Debug (to standard error, and to the log
// listeners with the calls that led to it) and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;
        // Kept in double so that thousands of frames add up without drift.
        private static double s_Time;
        private static double s_UnscaledTime;
        private static double s_LevelLoadTime;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This sums the frame lengths the host steps, so it follows the host's clock and not wall
        /// time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = Math.Max(0f, value); }
        }

        internal static void Advance(double frame)
        {
            frameCount++;
            unscaledDeltaTime = (float)frame;
            s_UnscaledTime += frame;
            deltaTime = (float)(frame * s_TimeScale);
            s_Time += frame * s_TimeScale;
        }

        internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_LevelLoadTime = 0.0;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum RuntimePlatform
    {
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum SystemLanguage
    {
        Arabic = 1,
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Turkish = 37,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_AssetsRoot = Path.GetFullPath("Assets");
        internal static string s_PersistentDataPath = Path.GetFullPath(".save");

        public static string dataPath { get { return s_AssetsRoot; } }
        public static string streamingAssetsPath { get { return Path.Combine(s_AssetsRoot, "StreamingAssets"); } }
        public static string persistentDataPath { get { return s_PersistentDataPath; } }
        /// <summary>
        /// These are fixed values whatever the host machine is: the platform is always Android, the
        /// language is always English and the network is always reachable over a local network.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return EngineHost.Version; } }
        public static string identifier { get { return EngineHost.Identifier; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// This only logs the address; Unity opens it on the device.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

        public static void Quit() { EngineHost.QuitRequested = true; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null) return;
            try { handler(condition, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine(e); }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        private static int s_Width = 1080;
        private static int s_Height = 1920;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; } }
        public static bool fullScreen { get; set; } = true;

        internal static void Reset()
        {
            s_Width = 1080;
            s_Height = 1920;
            fullScreen = true;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        A = 97,
        B = 98,
        H = 104,
        S = 115,
        Mouse0 = 323,
    }

    // Keys pressed by the host (the device's back key is Escape) are down for one frame, then up the next.
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Releasing = new HashSet<KeyCode>();

        internal static void Press(KeyCode key) { s_Queued.Add(key); }

        internal static void Reset()
        {
            s_Queued.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_Releasing.Clear();
        }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Down.UnionWith(s_Queued);
            s_Queued.Clear();
            s_Up.Clear();
            s_Up.UnionWith(s_Releasing);
            s_Releasing.Clear();
        }

        internal static void EndFrame() { s_Releasing.UnionWith(s_Down); }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }
        /// <summary>
        /// This is true only in the frame of a press, the same as GetMouseButtonDown, while Unity's
        /// GetMouseButton stays true in every frame the button is held.
        /// </summary>
        public static bool GetMouseButton(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        /// <summary>
        /// This is always the origin, unlike Unity, which reports the pointer's screen position.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ASTC_RGBA_4x4 = 54,
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Stable per save folder, as a device's id is per device.
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                try
                {
                    if (File.Exists(file)) return File.ReadAllText(file).Trim();
                    Directory.CreateDirectory(Application.persistentDataPath);
                    string id = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, id);
                    return id;
                }
                catch (IOException)
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// The device details are fixed values, apart from processorCount, which is the host's;
        /// ASTC is the only texture format reported as unsupported.
        /// </summary>
        public static string deviceModel { get { return "Host"; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static bool SupportsTextureFormat(TextureFormat format) { return format != TextureFormat.ASTC_RGBA_4x4; }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        private static readonly Logger s_Logger = new Logger();

        public static ILogger logger { get { return s_Logger; } }

        private static void Write(LogType type, string message, string stackTrace)
        {
            if (!s_Logger.logEnabled) return;
            string prefix = type == LogType.Log ? string.Empty : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            Console.Error.WriteLine(prefix + message);
            Application.RaiseLog(message, stackTrace ?? CallerStackTrace(), type);
        }

        // The calls that led to a log line, as Unity writes them: "Class:Method (arg types)" a line,
        // from the Debug call down.
        private static string CallerStackTrace()
        {
            var trace = new System.Text.StringBuilder();
            foreach (System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace(2, false).GetFrames())
            {
                System.Reflection.MethodBase method = frame.GetMethod();
                if (method == null || method.DeclaringType == null) continue;
                var args = new List<string>();
                foreach (System.Reflection.ParameterInfo p in method.GetParameters()) args.Add(p.ParameterType.Name);
                trace.Append(method.DeclaringType.FullName).Append(':').Append(method.Name).Append(" (").Append(string.Join(",", args)).Append(")\n");
            }
            return trace.ToString();
        }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
            if (s_Logger.logEnabled) Console.Error.WriteLine(exception.StackTrace);
        }
    }

    // Kept as one JSON file in persistentDataPath ({"key": 1, "other": "text"}), written on every change.
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static Dictionary<string, object> s_Values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) Load();
                return s_Values;
            }
        }

        internal static void Reset() { s_Values = null; }

        private static void Load()
        {
            s_Values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    s_Values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
                }
            }
        }

        public static void Save()
        {
            if (s_Values == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in s_Values)
                    {
                        if (kv.Value is int) w.WriteNumber(kv.Key, (int)kv.Value);
                        else w.WriteString(kv.Key, (string)kv.Value);
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(FilePath, stream.ToArray());
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Unity writes PlayerPrefs to disk on Save or when the application quits; this
            // rewrites the whole file on every set.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }
    }
}
