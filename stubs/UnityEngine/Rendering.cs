// Stand-in for Unity's rendering, physics and asset types (Material, Renderer family, TextMesh, Camera, Collider, Texture2D, Sprite,
// AudioClip, ParticleSystem, Gradient, AnimationCurve), immediate-mode GUI and the Android Java bridge. Nothing is drawn; the fields
// the game sets keep their values.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string prop, Color c) => colors[prop] = c;
        public Color GetColor(string prop) => colors.TryGetValue(prop, out var c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        Material[] mats;
        public Material[] materials { get => mats ??= new[] { new Material { name = name } }; set => mats = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Color color = Color.white; }
    public class TrailRenderer : Renderer { public Gradient colorGradient = new Gradient(); }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Vector3 BoxCenter => Vector3.zero;
        internal virtual Vector3 BoxSize => Vector3.one;
    }
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override Vector3 BoxCenter => center;
        internal override Vector3 BoxSize => size;
    }

    public class Texture : Object { public virtual int width { get; set; } public virtual int height { get; set; } }
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { base.width = width; base.height = height; pixels = new Color[width * height]; }
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        /// <summary>
        /// Empty in this stub, unlike Unity, where Apply uploads the changed pixels to the GPU;
        /// SetPixel already writes into the array GetPixel reads.
        /// </summary>
        public void Apply() { }
    }
    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot) => new Sprite { rect = rect, name = tex?.name ?? "" };
    }
    public class AudioClip : Object { }

    public class ParticleSystem : Component
    {
        public ColorOverLifetimeModule colorOverLifetime = new ColorOverLifetimeModule();
        public void Play() { }
        public class ColorOverLifetimeModule { public MinMaxGradient color; }
        public struct MinMaxGradient
        {
            /// <summary>
            /// The gradient is dropped in this stub, unlike Unity, where the MinMaxGradient holds
            /// the gradient it was made from.
            /// </summary>
            public static implicit operator MinMaxGradient(Gradient g) => new MinMaxGradient();
        }
    }

    public struct GradientColorKey { public GradientColorKey(Color c, float t) { } }
    public struct GradientAlphaKey { public GradientAlphaKey(float a, float t) { } }
    public class Gradient
    {
        /// <summary>
        /// The keys are ignored in this stub, unlike Unity, where SetKeys stores them and they
        /// shape the colours the gradient gives.
        /// </summary>
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { }
    }

    public struct Keyframe { public Keyframe(float t, float v) { } }
    public class AnimationCurve
    {
        /// <summary>
        /// The keyframes are ignored in this stub, unlike Unity, where the curve stores them and is
        /// built from them.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys) { }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
    }

    // Immediate-mode GUI: OnGUI is never called here, so these only keep the shapes the callers use.
    public class GUIStyleState { public Color textColor = Color.white; }
    public class GUIStyle { public TextAnchor alignment; public int fontSize; public GUIStyleState normal = new GUIStyleState(); }
    public class GUIContent { public GUIContent(string text, string tooltip = "") { } }
    public sealed class GUILayoutOption { internal GUILayoutOption() { } }
    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static Color contentColor = Color.white;
        public static void Label(Rect r, string text, GUIStyle style) { }
        public static void DragWindow(Rect r) { }
    }
    public static class GUILayout
    {
        public static Rect Window(int id, Rect r, GUI.WindowFunction f, string title, params GUILayoutOption[] o) => r;
        public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] o) => pos;
        public static void EndScrollView() { }
        public static void Label(string text, params GUILayoutOption[] o) { }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static bool Button(GUIContent c, params GUILayoutOption[] o) => false;
        public static bool Toggle(bool value, GUIContent c, params GUILayoutOption[] o) => value;
        public static GUILayoutOption ExpandWidth(bool e) => new GUILayoutOption();
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
    }

    // The Android OS is not here: Java calls return default values (a Java object is a plain handle); a void call is logged.
    // The sound services AudioPlayer runs through do their part: the activity's assets open a streaming-assets file (a missing
    // one throws, as on Android), its descriptor gives offset and length, MediaPlayer the clip's duration in ms (from its MPEG
    // frames), SoundPool.load a new sound id for an opened file, play a new stream id (logged) and stop ends that stream.
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<int, string> sounds = new Dictionary<int, string>();
        static readonly HashSet<int> streams = new HashSet<int>();
        static int lastId;
        readonly string className;
        string file;    // the asset file a descriptor, or the clip a MediaPlayer, stands for
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        AndroidJavaObject(string className, string file) : this(className) { this.file = file; }
        static T Result<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
        public void Call(string method, params object[] args)
        {
            if (className == "android.media.MediaPlayer" && method == "setDataSource") file = ((AndroidJavaObject)args[0]).file;
            else if (className == "android.media.SoundPool" && method == "stop") streams.Remove((int)args[0]);
            else if (!className.StartsWith("android.media.")) Debug.Log("[Android] " + className + "." + method);
        }
        public T Call<T>(string method, params object[] args) => (T)(Sound(method, args) ?? Result<T>());
        object Sound(string method, object[] args)
        {
            switch (className + "." + method)
            {
                case "android.app.Activity.getAssets":
                    return new AndroidJavaObject("android.content.res.AssetManager");
                case "android.content.res.AssetManager.openFd":
                    string path = Path.Combine(Application.streamingAssetsPath, (string)args[0]);
                    if (!File.Exists(path)) throw new Exception("java.io.FileNotFoundException: " + args[0]);
                    return new AndroidJavaObject("android.content.res.AssetFileDescriptor", path);
                case "android.content.res.AssetFileDescriptor.getStartOffset":
                    return 0L;
                case "android.content.res.AssetFileDescriptor.getLength":
                    return new FileInfo(file).Length;
                case "android.content.res.AssetFileDescriptor.getFileDescriptor":
                    return new AndroidJavaObject("java.io.FileDescriptor", file);
                case "android.media.MediaPlayer.getDuration":
                    using (var mp3 = new NLayer.MpegFile(file)) return (int)mp3.Duration.TotalMilliseconds;
                case "android.media.SoundPool.load":
                    sounds[++lastId] = ((AndroidJavaObject)args[0]).file;
                    return lastId;
                case "android.media.SoundPool.play":
                    if (!sounds.ContainsKey((int)args[0])) return 0;
                    Debug.Log("[SoundPool] play " + Path.GetFileName(sounds[(int)args[0]]));
                    streams.Add(++lastId);
                    return lastId;
            }
            return null;
        }
        public void CallStatic(string method, params object[] args) { Debug.Log("[Android] " + className + "." + method); }
        public T CallStatic<T>(string method, params object[] args) => Result<T>();
        public T Get<T>(string field) => Result<T>();
        public T GetStatic<T>(string field) => field == "currentActivity" ? (T)(object)new AndroidJavaObject("android.app.Activity") : Result<T>();
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
