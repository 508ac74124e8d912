// Stand-in for UnityEngine's value types and static services: vectors, colours, time, input,
// screen, camera, random, logging, JSON, PlayerPrefs and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 v && this == v; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
    }

    /// <summary>A rotation kept as Euler angles; the scripts only set, turn and reset it.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public Quaternion(Vector3 euler) { eulerAngles = euler; }
        public static Quaternion identity { get { return new Quaternion(Vector3.zero); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min { get { return center - size / 2; } }
        public Vector3 max { get { return center + size / 2; } }
        public bool Contains(Vector3 p)
        {
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Mathf
    {
        public static float Max(float a, float b) { return Math.Max(a, b); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>An int from min up to, not including, max.</summary>
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// This stub fixes the value at 0.02 and makes it read-only; Unity starts at the same 0.02
        /// but lets scripts set it.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }

        internal static void Restart() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0; timeScale = 1; }
        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
            realtimeSinceStartup += seconds;
        }
    }

    public static class Debug
    {
        public static bool Quiet;
        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            if (!Quiet || type == LogType.Error || type == LogType.Exception) Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.Raise(text, type);
        }
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, LogType.Exception); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceivedThreaded;
        public static readonly List<string> OpenedURLs = new List<string>();
        internal static void Raise(string text, LogType type) { logMessageReceivedThreaded?.Invoke(text, "", type); }
        public static void OpenURL(string url)
        {
            // This stub only records and prints the URL, where Unity opens it with the system's
            // handler.
            OpenedURLs.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// This stub gives a fixed 750 by 1334 whatever the window; Unity reports the real screen
        /// or window size.
        /// </summary>
        public static int width { get { return 750; } }
        public static int height { get { return 1334; } }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return "Player (" + Environment.MachineName + ")"; } }
    }

    /// <summary>An orthographic camera at the origin, 100 pixels a unit.</summary>
    public class Camera : Behaviour
    {
        const float PixelsPerUnit = 100;
        static readonly Camera fallback = new Camera();
        public static Camera main
        {
            // This stub takes any active Camera, ignores tags, and falls back to a camera that is
            // never null. Unity's main is the enabled camera tagged MainCamera, or null when there
            // is none.
            get { return Host.Objects.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.isActiveAndEnabled) ?? fallback; }
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // This stub ignores the camera's transform and orthographic size, so every camera maps
            // points the same way, unlike in Unity.
            return new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit, (p.y - Screen.height / 2f) / PixelsPerUnit, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            return new Vector3(p.x * PixelsPerUnit + Screen.width / 2f, p.y * PixelsPerUnit + Screen.height / 2f, p.z);
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Uses System.Text.Json with fields included, so public properties are written too and
        /// private [SerializeField] fields are not, unlike Unity's JsonUtility.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
    }

    /// <summary>Preferences kept in a JSON file outside the checkout; FilePath may be changed.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".osiri-player", "playerprefs.json");
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static void DeleteAll() { Values.Clear(); }
        /// <summary>
        /// This stub writes the file only when Save is called; Unity also saves PlayerPrefs when
        /// the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    /// <summary>Blank art: a sprite is only its name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public static class Resources
    {
        /// <summary>Files under Assets/**/Resources/ of the working folder; registered prefabs; blank art.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Host.Prefab(path) as T;
            // This stub makes a sprite or clip for any path, where Unity returns null when no such
            // asset exists.
            if (typeof(T) == typeof(Sprite)) return new Sprite(path) as T;
            if (typeof(T) == typeof(AudioClip)) return new AudioClip(path) as T;
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists("Assets")) return null;
            foreach (string folder in Directory.GetDirectories("Assets", "Resources", SearchOption.AllDirectories))
            {
                string dir = Path.Combine(folder, Path.GetDirectoryName(path));
                if (!Directory.Exists(dir)) continue;
                string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
                if (file != null) return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) } as T;
            }
            return null;
        }
    }
}
