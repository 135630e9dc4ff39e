// Stand-in for Unity's runtime services: Time, Debug, Application, PlayerPrefs, Screen, Input, Resources, TextAsset, JsonUtility,
// RenderSettings, SystemInfo, ScreenCapture, the coroutine yield instructions and the attributes/enums the game uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, Menu = 319, Mouse0 = 323 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    public static class Time
    {
        public static float time, deltaTime = 1f / 60f, realtimeSinceStartup;
        public static float fixedDeltaTime = 1f / 60f;
        public static float timeScale = 1;
        public static int frameCount;
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString() ?? "Null", LogType.Log, "");
        public static void LogWarning(object message) => Write(message?.ToString() ?? "Null", LogType.Warning, "Warning: ");
        public static void LogError(object message) => Write(message?.ToString() ?? "Null", LogType.Error, "Error: ");
        public static void LogException(Exception e)
        {
            var where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim() ?? "";
            Write(e.GetType().Name + ": " + e.Message, LogType.Exception, "Exception: ", where, e.StackTrace ?? "");
        }
        static void Write(string msg, LogType type, string prefix, string where = "", string stack = "")
        {
            Console.Out.WriteLine(prefix + msg.Replace("\r", "").Replace("\n", " | ") + (where != "" ? " (" + where + ")" : ""));
            Console.Out.Flush();
            Application.Raise(msg, stack, type);
        }
    }

    public static class Application
    {
        public const string Identifier = "com.example.ballrun";
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        static LogCallback registered;
        static bool inCallback;
        [Obsolete] public static void RegisterLogCallback(LogCallback handler) => registered = handler;
        internal static void Raise(string msg, string stack, LogType type)
        {
            if (inCallback) return;
            inCallback = true;
            try { registered?.Invoke(msg, stack, type); }
            finally { inCallback = false; }
        }
        public static bool isPlaying => true;
        public static bool isEditor => false;
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform the player
        /// actually runs on; AndroidJavaObject calls are therefore the paths taken.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string persistentDataPath { get; internal set; } = "";
        public static string dataPath { get; internal set; } = "";
        public static string streamingAssetsPath { get; internal set; } = "";
        public static string identifier => Identifier;
        public static string productName => "Ball Run";
        public static string version => "1.0";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        [Obsolete] public static string loadedLevelName => EngineHost.loadedLevel;
        [Obsolete] public static void LoadLevel(string name) => EngineHost.pendingScene = name;
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        /// <summary>
        /// The callback runs at once with an empty id, tracking off and no error, unlike Unity,
        /// where the request is asynchronous and the callback comes later.
        /// </summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback cb) { cb?.Invoke("", false, ""); return true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints = new Dictionary<string, int>();
        static Dictionary<string, float> floats = new Dictionary<string, float>();
        static Dictionary<string, string> strings = new Dictionary<string, string>();
        class Store { public Dictionary<string, int> ints { get; set; } public Dictionary<string, float> floats { get; set; } public Dictionary<string, string> strings { get; set; } }
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Load()
        {
            if (!File.Exists(FilePath)) return;
            var s = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), opts);
            ints = s.ints ?? ints; floats = s.floats ?? floats; strings = s.strings ?? strings;
        }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(new Store { ints = ints, floats = floats, strings = strings }, opts));
        static readonly JsonSerializerOptions opts = new JsonSerializerOptions { WriteIndented = true, TypeInfoResolver = new DefaultJsonTypeInfoResolver() };
        public static int GetInt(string key, int def = 0) => ints.TryGetValue(key, out var v) ? v : def;
        public static float GetFloat(string key, float def = 0) => floats.TryGetValue(key, out var v) ? v : def;
        public static string GetString(string key, string def = "") => strings.TryGetValue(key, out var v) ? v : def;
        public static void SetInt(string key, int v) { Remove(key); ints[key] = v; }
        public static void SetFloat(string key, float v) { Remove(key); floats[key] = v; }
        public static void SetString(string key, string v) { Remove(key); strings[key] = v; }
        public static bool HasKey(string key) => ints.ContainsKey(key) || floats.ContainsKey(key) || strings.ContainsKey(key);
        static void Remove(string key) { EngineHost.MainThreadOnly("PlayerPrefs.Set"); ints.Remove(key); floats.Remove(key); strings.Remove(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 in this stub, unlike Unity, which reports the real screen size;
        /// Input starts its pointer at the centre of this size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Input
    {
        static bool held, downPending, downNow;
        static Vector3 pos = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
        internal static void Down(float x, float y) { pos = new Vector3(x, y, 0); held = true; downPending = true; }
        internal static void Move(float x, float y) => pos = new Vector3(x, y, 0);
        internal static void Up() => held = false;
        internal static void Press(KeyCode k) => keysPending.Add(k);
        internal static void BeginFrame()
        {
            downNow = downPending; downPending = false;
            keysNow.Clear(); keysNow.UnionWith(keysPending); keysPending.Clear();
        }
        internal static void EndFrame() { downNow = false; keysNow.Clear(); }
        public static Vector3 mousePosition => pos;
        public static bool GetMouseButtonDown(int button) => button == 0 && downNow;
        public static bool GetMouseButton(int button) => button == 0 && (held || downNow);
        public static bool GetKeyDown(KeyCode key) => keysNow.Contains(key);
    }

    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public TextAsset() { }
        public string text => WWW.Decode(data);
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var o) && o) return o;
            string name = Path.GetFileName(path);
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                var dir = Path.Combine(EngineHost.resourcesRoot ?? "", Path.GetDirectoryName(path) ?? "");
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
                if (file != null) o = new TextAsset { name = name, data = File.ReadAllBytes(file) };
                else if (type == typeof(TextAsset)) return null;
            }
            // A path with no file becomes a new empty GameObject, made while assetDepth is raised
            // so it counts as an asset, unlike Unity, where Resources.Load gives null for a
            // missing path.
            if (o == null && (type == typeof(Object) || type == typeof(GameObject)))
            {
                EngineHost.assetDepth++;
                try { o = new GameObject(name); } finally { EngineHost.assetDepth--; }
            }
            // Other non-Component Object types get a placeholder from EngineHost rather than null,
            // unlike Unity, which returns null when nothing is found.
            if (o == null && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) o = EngineHost.Placeholder(type, name);
            if (o != null) cache[(path, type)] = o;
            return o;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions opts = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Fields } }
        };
        // Unity serialises fields only: public or [SerializeField], not [NonSerialized].
        static void Fields(JsonTypeInfo ti)
        {
            if (ti.Kind != JsonTypeInfoKind.Object) return;
            ti.Properties.Clear();
            if (ti.CreateObject == null && !ti.Type.IsAbstract && !ti.Type.IsInterface) { var t = ti.Type; ti.CreateObject = () => Activator.CreateInstance(t, true); }
            for (var t = ti.Type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!EngineHost.Serialized(f) || typeof(Object).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    var p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    var fi = f;
                    p.Get = o => fi.GetValue(o);
                    p.Set = (o, v) => fi.SetValue(o, v);
                    ti.Properties.Add(p);
                }
        }
        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), opts);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, opts);
        }
    }

    public static class RenderSettings { public static Material skybox { get; set; } }

    public static class SystemInfo
    {
        /// <summary>
        /// Built from the machine name here, unlike Unity, which gives a device identifier from the
        /// device itself.
        /// </summary>
        public static string deviceUniqueIdentifier => "device-" + Environment.MachineName.ToLowerInvariant();
    }

    public static class ScreenCapture
    {
        static readonly byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            // The same built-in PNG bytes are written every time and superSize is ignored, unlike
            // Unity, which captures the rendered frame at that scale.
            var path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllBytes(path, png);
            Debug.Log("CaptureScreenshot: " + path);
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float resumeAt;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal float seconds, until = -1;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        public override bool keepWaiting { get { if (until < 0) until = Time.realtimeSinceStartup + seconds; return Time.realtimeSinceStartup < until - 1e-5f; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
}
