// Stand-in for the Unity engine's static services: Debug (to the console), PlayerPrefs (kept in a file under
// Application.persistentDataPath between runs), Time, Application (platform from a setting), Screen, Input,
// Random, JsonUtility, SystemInfo, GUIUtility, Resources (the app's data files), RectTransformUtility and the
// attributes scripts use. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where log lines go; the console screen may quiet them. Null writes nothing.</summary>
        public static Action<LogType, string> Sink = (type, line) => Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + line);
        public static void Log(object message) => Sink?.Invoke(LogType.Log, message?.ToString() ?? "Null");
        /// <summary>
        /// The context object is ignored, and so are those of the LogWarning and LogError overloads
        /// below; Unity uses it to highlight that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Sink?.Invoke(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Sink?.Invoke(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Sink?.Invoke(LogType.Exception, exception?.ToString());
        public static void Assert(bool condition, object message = null) { if (!condition) Sink?.Invoke(LogType.Assert, message?.ToString() ?? "Assertion failed"); }
    }

    /// <summary>
    /// Unlike Unity, which keeps these values in the registry or in a platform preferences file and
    /// writes them on Save or on quit, this stub keeps them in a text file and rewrites the whole
    /// file on every change.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                // If persistentDataPath changes, the next read reloads from the new file, so tests
                // can point it at a fresh folder.
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line[..tab])] = Uri.UnescapeDataString(line[(tab + 1)..]);
                    }
                return values;
            }
        }

        // Every change is written at once, so values stay across runs though the app never calls Save.
        static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
        static void Set(string key, string value) { Values[key] = value; Write(); }

        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + value);
        /// <summary>
        /// A stored value whose "i:" tag is missing, for example one set with SetString, gives the
        /// default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.StartsWith("i:") ? int.Parse(v[2..]) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.StartsWith("s:") ? v[2..] : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }
        public static void Save() => Write();
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = Player.FrameTime;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        /// <summary>The platform the player runs as: the setting UNITY_PLATFORM (a RuntimePlatform name), else a desktop player.</summary>
        public static RuntimePlatform platform { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
        public static bool isEditor => platform is RuntimePlatform.OSXEditor or RuntimePlatform.WindowsEditor or RuntimePlatform.LinuxEditor;
        /// <summary>The setting UNITY_DATA_PATH, else a folder in the user's local data.</summary>
        public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("UNITY_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WOK");
        public static string dataPath => AppContext.BaseDirectory;
        public static string identifier { get; set; } = "com.example.app";
        public static string version { get; set; } = "1.3";
        /// <summary>The deep link the app was opened with (the setting UNITY_DEEP_LINK at start).</summary>
        public static string absoluteURL { get; set; } = Environment.GetEnvironmentVariable("UNITY_DEEP_LINK") ?? "";
        public static event Action<string> deepLinkActivated;
        /// <summary>Where OpenURL goes: the console screen prints it; tests may read OpenedURLs.</summary>
        public static Action<string> UrlOpener = url => Console.WriteLine("[open URL] " + url);
        public static readonly List<string> OpenedURLs = new();
        public static void OpenURL(string url) { OpenedURLs.Add(url); UrlOpener?.Invoke(url); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => new() { width = width, height = height };
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
        /// <summary>
        /// The mode is ignored and fullScreen keeps its old value, whereas Unity applies the given
        /// full-screen mode.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; }
    }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Input
    {
        public static readonly List<Touch> touches = new();
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        /// <summary>
        /// NextDouble never reaches 1, so maxInclusive itself is never returned, unlike Unity,
        /// whose float Range can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        public static float value => (float)random.NextDouble();
    }

    public static class JsonUtility
    {
        /// <summary>
        /// prettyPrint is ignored and the output is always on one line, whereas Unity indents it
        /// when prettyPrint is true.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            var parts = Cloner.SerializedFields(obj.GetType()).Select(f => "\"" + f.Name + "\":" + JsonValue(f.GetValue(obj)));
            return "{" + string.Join(",", parts) + "}";
        }
        static string JsonValue(object v) => v switch
        {
            null => "null",
            string s => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"",
            bool b => b ? "true" : "false",
            float or double or decimal => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture),
            Enum e => Convert.ToInt32(e).ToString(),
            IFormattable n when v.GetType().IsPrimitive => n.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
            System.Collections.IEnumerable list => "[" + string.Join(",", list.Cast<object>().Select(JsonValue)) + "]",
            _ => ToJson(v),
        };
    }

    public static class SystemInfo
    {
        /// <summary>One id per machine and user, kept beside PlayerPrefs.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(path)) { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(path, Guid.NewGuid().ToString("N")); }
                return File.ReadAllText(path).Trim();
            }
        }
    }

    /// <summary>
    /// Unlike Unity, the copy buffer here is an in-memory string, not the system clipboard, and it
    /// starts empty on each run.
    /// </summary>
    public static class GUIUtility
    {
        /// <summary>The clipboard.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Resources
    {
        /// <summary>Where Resources.Load reads files: a Resources folder beside the program.</summary>
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        /// <summary>
        /// Unlike Unity, this reads loose files from disk, with the first file whose name matches
        /// plus any extension winning. Only a Texture2D or a TextAsset comes back.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (!Directory.Exists(Folder)) return null;
            var dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            if (typeof(Texture2D).IsAssignableFrom(type) || (type == typeof(Object) && file.EndsWith(".png")))
            {
                var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
                tex.LoadImage(File.ReadAllBytes(file));
                return tex;
            }
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        /// <summary>
        /// The camera is ignored and the result is always true, unlike Unity, which projects
        /// through the camera and returns false when the point does not hit the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    // ---- attributes scripts use ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines = 3, int maxLines = 3) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
    /// <summary>The start calls these methods as the engine does (see Player.RunInitializeOnLoadMethods).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
}
