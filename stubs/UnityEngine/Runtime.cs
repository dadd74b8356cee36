// Stand-in for Unity's engine: the player's runtime services — Time (the frame clock the host
// steps), Application, Screen, Input, SystemInfo, Debug (to standard error) and PlayerPrefs.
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
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get; private set; }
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
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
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
        public static string temporaryCachePath { get { return Path.Combine(s_PersistentDataPath, "cache"); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string version { get { return EngineHost.Version; } }
        public static string identifier { get { return EngineHost.Identifier; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static event LogCallback logMessageReceived;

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
        public static float dpi { get { return 420f; } }
        public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }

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
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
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
        public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButton(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        ETC_RGB4 = 34,
        ETC2_RGBA8 = 47,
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

        public static string deviceModel { get { return "Host"; } }
        public static string deviceName { get { return "Host"; } }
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
        public static ILogger unityLogger { get { return s_Logger; } }
        public static bool isDebugBuild { get { return true; } }

        private static void Write(LogType type, string message, string stackTrace)
        {
            if (!s_Logger.logEnabled) return;
            string prefix = type == LogType.Log ? string.Empty : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            Console.Error.WriteLine(prefix + message);
            Application.RaiseLog(message, stackTrace ?? string.Empty, type);
        }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message), null); }
        public static void Log(object message, Object context) { Write(LogType.Log, Text(message), null); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message), null); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, Text(message), null); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
            if (s_Logger.logEnabled) Console.Error.WriteLine(exception.StackTrace);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed", null);
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, Text(message), null);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    // Kept as one JSON file in persistentDataPath, written on every change.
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
                    // Stored as {"t": "i"|"f"|"s", "v": value}.
                    string t = p.Value.GetProperty("t").GetString();
                    JsonElement v = p.Value.GetProperty("v");
                    if (t == "i") s_Values[p.Name] = v.GetInt32();
                    else if (t == "f") s_Values[p.Name] = v.GetSingle();
                    else s_Values[p.Name] = v.GetString();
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
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int)
                        {
                            w.WriteString("t", "i");
                            w.WriteNumber("v", (int)kv.Value);
                        }
                        else if (kv.Value is float)
                        {
                            w.WriteString("t", "f");
                            w.WriteNumber("v", (float)kv.Value);
                        }
                        else
                        {
                            w.WriteString("t", "s");
                            w.WriteString("v", (string)kv.Value);
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(FilePath, stream.ToArray());
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }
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

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
