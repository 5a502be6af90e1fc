// Stand-in for Unity's platform side (UnityEngine): input with host setters, screen, Resources
// read from the output folder, PlayerPrefs in memory, logging, and the Android side (no Java here:
// a call only prints). Not Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode { None, Escape }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private static readonly List<Touch> touches = new List<Touch>();
        private static readonly Dictionary<KeyCode, int> keys = new Dictionary<KeyCode, int>();
        private static bool mouseDown;
        private static int pressFrame = -1;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index) { return touches[index]; }
        /// <summary>
        /// Only button 0 can be down in this stub; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonDown(int button) { return GetMouseButton(button) && pressFrame == Engine.frameCount; }
        public static bool GetKey(KeyCode key) { return keys.ContainsKey(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.TryGetValue(key, out int frame) && frame == Engine.frameCount; }

        /// <summary>Host: the mouse is pressed from the next frame on, at the screen point.</summary>
        public static void PressMouse(Vector3 position)
        {
            if (!mouseDown) pressFrame = Engine.frameCount + 1;
            mouseDown = true;
            mousePosition = position;
        }

        public static void MoveMouse(Vector3 position) { mousePosition = position; }
        public static void ReleaseMouse() { mouseDown = false; }

        /// <summary>Host: a key goes down from the next frame on, or up.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (!down) keys.Remove(key);
            else if (!keys.ContainsKey(key)) keys[key] = Engine.frameCount + 1;
        }

        internal static void Reset()
        {
            touches.Clear();
            keys.Clear();
            mouseDown = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable with fixed defaults here; in Unity these are read-only and come from the actual
        /// display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Host: registers a prefab under a path. It is kept out of the scene.</summary>
        public static void Register(string path, GameObject prefab)
        {
            prefab.transform.parent = null;
            Engine.roots.Remove(prefab);
            prefab.asset = true;
            prefabs[path] = prefab;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>Text gives a TextAsset, an image a Sprite, a sound an AudioClip; else a registered prefab.</summary>
        public static Object Load(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject prefab)) return prefab;
            if (loaded.TryGetValue(path, out Object asset)) return asset;
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(folder)) return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (name != Path.GetFileName(path)) continue;
                switch (Path.GetExtension(file).ToLowerInvariant())
                {
                    case ".txt": case ".json": case ".bytes": asset = new TextAsset { text = File.ReadAllText(file) }; break;
                    case ".png": case ".jpg": asset = new Sprite(); break;
                    case ".wav": case ".ogg": case ".mp3": asset = new AudioClip(); break;
                    default: continue;
                }
                asset.name = name;
                loaded[path] = asset;
                return asset;
            }
            return null;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory for the life of the process only; Unity's PlayerPrefs keeps values in
        /// storage between runs.
        /// </summary>
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Gives the host machine's name, not a device model as Unity does.
        /// </summary>
        public static string deviceModel { get { return Environment.MachineName; } }
    }

    public enum SystemLanguage { Chinese, English, Unknown }

    public static class Application
    {
        /// <summary>The device's language, from the process's UI culture (LANG).</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = CultureInfo.CurrentUICulture.Name;
                if (string.IsNullOrEmpty(lang)) lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                // Only three values exist here: any culture not starting with zh, such as fr-FR,
                // maps to English, while Unity reports many more languages.
                if (lang.StartsWith("zh")) return SystemLanguage.Chinese;
                return lang.Length == 0 ? SystemLanguage.Unknown : SystemLanguage.English;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("log: " + message); }
        public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
    }

    /// <summary>Android side stand-in: there is no Java here, so a call prints and returns nothing.</summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("android: " + className + "." + methodName + "(" + string.Join(", ", args) + ") - no Java here, nothing returned");
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenuAttribute : Attribute
    {
        public AddComponentMenuAttribute(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
