// Stand-in for the Unity engine's runtime services (clock, input, screen, application, logging,
// resources, assets, audio, camera, animator, 2D physics, Android bridge): called members only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        None, Return, Comma, Q, UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, LeftControl, LeftAlt, Mouse0
    }

    /// <summary>Keys and the mouse as the host sets them: a press is down for one frame and up the next.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static HashSet<KeyCode> pending = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        /// <summary>Host: presses the keys together in the next frame and releases them in the one after.</summary>
        public static void Press(params KeyCode[] keys) => pending.UnionWith(keys);

        /// <summary>Host: a mouse click (a touch) at a screen point, origin bottom left.</summary>
        public static void Click(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            Press(KeyCode.Mouse0);
        }

        internal static void BeginFrame()
        {
            held.ExceptWith(down);
            up = down;
            down = pending;
            pending = new HashSet<KeyCode>();
            held.UnionWith(down);
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            pending.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum RuntimePlatform
    {
        WindowsEditor, WindowsPlayer, Android
    }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;

        /// <summary>The product version; the host may set UNITY_VERSION.</summary>
        public static string version { get; set; } = "1.0.0";

        public static int targetFrameRate { get; set; }

        /// <summary>Under the folder the host names (UNITY_DATA, else a temp folder).</summary>
        public static string persistentDataPath { get; private set; }

        public static string dataPath => persistentDataPath;

        internal static bool quitRequested;

        public static void Quit()
        {
            if (!quitRequested) Engine.Record("quit");
            quitRequested = true;
        }

        internal static void Reset(string path)
        {
            quitRequested = false;
            version = Environment.GetEnvironmentVariable("UNITY_VERSION") ?? "1.0.0";
            persistentDataPath = path ?? Environment.GetEnvironmentVariable("UNITY_DATA") ?? Path.Combine(Path.GetTempPath(), "cabinet-data");
            Directory.CreateDirectory(persistentDataPath);
        }
    }

    /// <summary>Log lines go to standard error when UNITY_LOG is set; an exception also shows as an event, as in the engine's console.</summary>
    public static class Debug
    {
        private static readonly bool show = Environment.GetEnvironmentVariable("UNITY_LOG") != null;

        public static void Log(object message)
        {
            if (show) Console.Error.WriteLine(message);
        }

        public static void LogError(object message) => Log(message);
        public static void LogWarning(object message) => Log(message);
        public static void LogException(Exception e)
        {
            Console.Error.WriteLine(e);
            Engine.Record("exception " + e.GetType().Name);
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// <summary>
    /// Data files come from the Resources folder beside the program (src/Resources), prefabs from the
    /// host's Register, and any sprite, texture or audio clip is a blank placeholder.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Host: makes a prefab out of the scene, loadable by path.</summary>
        public static void Register(string path, GameObject prefab)
        {
            prefab.transform.SetParent(null);
            Engine.roots.Remove(prefab);
            prefab.isAsset = true;
            prefabs[path] = prefab;
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        private static Object Load(string path, Type type)
        {
            string asset = Path.GetFileName(path);
            if (type == typeof(Sprite)) return new Sprite { name = asset, texture = new Texture2D(2, 2) };
            if (type == typeof(Texture2D)) return new Texture2D(2, 2) { name = asset };
            if (type == typeof(AudioClip)) return new AudioClip { name = asset };
            if (prefabs.TryGetValue(path, out GameObject prefab)) return type.IsInstanceOfType(prefab) ? prefab : null;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, asset + ".*").FirstOrDefault() : null;
            if (file == null || !type.IsAssignableFrom(typeof(TextAsset))) return null;
            return new TextAsset(File.ReadAllBytes(file)) { name = asset };
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; }

        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public enum TextureFormat
    {
        RGB24, RGBA32
    }

    /// <summary>Knows its size; an image keeps the bytes it was loaded from (PNG width and height read from its header).</summary>
    public class Texture2D : Object
    {
        private byte[] png;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            png = data;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        public byte[] EncodeToPNG() => png ?? Array.Empty<byte>();

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Playing records the clip's name as an engine event.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public void Play()
        {
            if (clip != null) Engine.Record("sound " + clip.name + (loop ? " (loop)" : ""));
        }

        public void PlayOneShot(AudioClip c)
        {
            if (c != null) Engine.Record("sound " + c.name);
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Screen point to world point is the screen point less the screen centre.</summary>
    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0);
    }

    /// <summary>Records the state it is told to play.</summary>
    public class Animator : Behaviour
    {
        public string state { get; private set; } = "";

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            state = stateName;
            Engine.Record("anim " + gameObject.name + " " + stateName);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        internal virtual bool Contains(Vector2 p) => false;
    }

    /// <summary>An axis-aligned box of size around the object's world position plus offset.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        internal override bool Contains(Vector2 p)
        {
            Vector3 c = transform.position + (Vector3)offset;
            return Math.Abs(p.x - c.x) <= size.x / 2 && Math.Abs(p.y - c.y) <= size.y / 2;
        }
    }

    public static class Physics2D
    {
        /// <summary>Every active collider under the point, topmost (last drawn) first.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point) =>
            Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>()
                .Where(c => c.enabled && c.Contains(point)).Reverse().ToArray();

        public static Collider2D OverlapPoint(Vector2 point) => OverlapPointAll(point).FirstOrDefault();
    }

    /// <summary>The Android bridge: types only; nothing runs here, the platform is WindowsPlayer.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string method, params object[] args)
        {
        }

        public T Call<T>(string method, params object[] args) => default;

        public void CallStatic(string method, params object[] args)
        {
        }

        public T CallStatic<T>(string method, params object[] args) => default;

        public T GetStatic<T>(string field) => default;

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
