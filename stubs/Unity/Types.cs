// Stand-in for Unity's value types and static services: Vector2/3, Quaternion, Color, Rect, Mathf,
// Random, Time, Debug, Application, Cursor, Screen, PlayerPrefs (a JSON file), JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        /// <summary>
        /// Comparison is exact here, while Unity's Vector2 equality allows a tiny difference;
        /// Vector3 below keeps a tolerance.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object o) => o is Vector2 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public static Vector3 MoveTowards(Vector3 a, Vector3 b, float d) { var v = b - a; var m = v.magnitude; return m <= d || m == 0 ? b : a + v / m * d; }
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    // Rotation gardée sous forme d'angles d'Euler : le stand-in ne fait pas de calcul 3D.
    public struct Quaternion
    {
        /// <summary>
        /// Every rotation built by this stub's methods has x, y and z at 0 and w at 1, unlike
        /// Unity, where these four hold the quaternion's components.
        /// </summary>
        public float x, y, z, w;
        internal Vector3 euler;
        public static Quaternion identity => new Quaternion { w = 1 };
        public Vector3 eulerAngles { get => euler; set => euler = value; }
        public static Quaternion Euler(Vector3 e) => new Quaternion { w = 1, euler = new Vector3(e.x % 360, e.y % 360, e.z % 360) };
        public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));
        public static Quaternion LookRotation(Vector3 forward) => new Quaternion { w = 1, euler = new Vector3(0, MathF.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0) };
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => Euler(Vector3.Lerp(a.euler, b.euler, t));
        /// <summary>
        /// Slerp is the same straight Euler-angle blend as Lerp here, unlike Unity's spherical
        /// interpolation.
        /// </summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => Lerp(a, b, t);
        public static Quaternion AngleAxis(float angle, Vector3 axis) => Euler(axis * angle);
        /// <summary>
        /// Composition adds Euler angles, which matches Unity's rotation product only for turns
        /// about a single axis.
        /// </summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(a.euler + b.euler);
        public override string ToString() => euler.ToString();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color grey => gray;
        public static Color clear => new Color(0, 0, 0, 0);
        public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }
    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float w, float h) { this.x = x; this.y = y; width = w; height = h; }
        public bool Contains(Vector2 p) => p.x >= x && p.x <= x + width && p.y >= y && p.y <= y + height;
    }

    public static class Mathf
    {
        public const float PI = MathF.PI, Deg2Rad = MathF.PI / 180f, Rad2Deg = 180f / MathF.PI, Infinity = float.PositiveInfinity;
        public static float Clamp(float v, float a, float b) => v < a ? a : v > b ? b : v;
        public static int Clamp(int v, int a, int b) => v < a ? a : v > b ? b : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static float Abs(float v) => MathF.Abs(v);
        public static int Abs(int v) => Math.Abs(v);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float SmoothStep(float a, float b, float t) { t = Clamp01(t); t = -2f * t * t * t + 3f * t * t; return b * t + a * (1f - t); }
        public static int RoundToInt(float f) => (int)MathF.Round(f, MidpointRounding.ToEven);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
        public static float Round(float f) => MathF.Round(f, MidpointRounding.ToEven);
        public static float Floor(float f) => MathF.Floor(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int Max(params int[] v) => System.Linq.Enumerable.Max(v);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Sign(float f) => f >= 0 ? 1f : -1f;
        /// <summary>
        /// For negative t the remainder stays negative, so t -1 with length 2 gives -1 here, while
        /// Unity gives 1.
        /// </summary>
        public static float PingPong(float t, float len) { t %= 2 * len; return len - MathF.Abs(t - len); }
        public static float Repeat(float t, float len) => Clamp(t - MathF.Floor(t / len) * len, 0, len);
        public static float MoveTowards(float a, float b, float d) => MathF.Abs(b - a) <= d ? b : a + MathF.Sign(b - a) * d;
        /// <summary>
        /// A sine wave, not Perlin noise as in Unity, though it still stays within 0 to 1.
        /// </summary>
        public static float PerlinNoise(float x, float y) => 0.5f + 0.5f * MathF.Sin(x * 1.7f + y * 2.3f);
        /// <summary>
        /// A fixed tolerance of 1e-6, while Unity's tolerance grows with the size of the values, so
        /// large nearly equal floats can compare unequal here.
        /// </summary>
        public static bool Approximately(float a, float b) => MathF.Abs(a - b) < 1e-6f;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        /// <summary>Fixe la graine (tests).</summary>
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static float value => (float)rng.NextDouble();
    }

    public static class Time
    {
        public static float time => Engine.time;
        public static float deltaTime => Engine.deltaTime;
        public static float unscaledTime => Engine.unscaledTime;
        public static float unscaledDeltaTime => Engine.deltaTime;
        public static float realtimeSinceStartup => Engine.unscaledTime;
        public static float timeScale = 1f;
        public static int frameCount => Engine.frameCount;
    }

    public static class Debug
    {
        public static void Log(object m) => Engine.Print(m?.ToString() ?? "Null");
        public static void LogWarning(object m) => Engine.Print("Warning: " + m);
        public static void LogError(object m) => Engine.Print("Error: " + m);
        public static void LogException(Exception e) => Engine.LogException(e);
        public static void DrawRay(Vector3 a, Vector3 b, Color c, float d = 0) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d = 0) { }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, OSXPlayer, WebGLPlayer }

    public static class Application
    {
        /// <summary>Réglage GOGYO_OFFLINE=1 : le jeu se croit sans réseau.</summary>
        public static NetworkReachability internetReachability =>
            Environment.GetEnvironmentVariable("GOGYO_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground;
        public static int targetFrameRate = -1;
        /// <summary>
        /// The platform, data paths, isPlaying and version are fixed values, and both paths are the
        /// current directory rather than Unity's per-platform folders.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath => Directory.GetCurrentDirectory();
        public static string dataPath => Directory.GetCurrentDirectory();
        public static bool isPlaying => true;
        public static string version => "1.0";
        public static void OpenURL(string url) => Engine.Print("OpenURL: " + url);
        public static void Quit() { Engine.Print("Application.Quit"); Engine.QuitRequested = true; }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
        public static void SetCursor(Texture2D t, Vector2 hotspot, CursorMode mode) { }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable sizes here; in Unity they are read-only and report the actual screen or
        /// window.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    /// <summary>PlayerPrefs dans un fichier JSON (réglage GOGYO_PREFS, sinon PlayerPrefs.json dans le dossier courant).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> data;
        static string PathName => Environment.GetEnvironmentVariable("GOGYO_PREFS") ?? "PlayerPrefs.json";
        static Dictionary<string, JsonElement> Data
        {
            get
            {
                if (data == null)
                    data = File.Exists(PathName) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(PathName)) : new Dictionary<string, JsonElement>();
                return data;
            }
        }
        /// <summary>Relit le fichier au prochain accès (tests).</summary>
        public static void Reload() => data = null;
        static void Set(string k, object v) => Data[k] = JsonSerializer.SerializeToElement(v);
        public static bool HasKey(string k) => Data.ContainsKey(k);
        public static void SetString(string k, string v) => Set(k, v);
        public static void SetInt(string k, int v) => Set(k, v);
        public static void SetFloat(string k, float v) => Set(k, v);
        public static string GetString(string k, string d = "") => Data.TryGetValue(k, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : d;
        /// <summary>
        /// Any stored number is read back, so SetFloat 2.7 followed by GetInt gives 2 here; Unity
        /// keeps int and float keys apart and returns the default.
        /// </summary>
        public static int GetInt(string k, int d = 0) => Data.TryGetValue(k, out var e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : d;
        public static float GetFloat(string k, float d = 0) => Data.TryGetValue(k, out var e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : d;
        public static void DeleteKey(string k) => Data.Remove(k);
        public static void DeleteAll() => Data.Clear();
        public static void Save() => File.WriteAllText(PathName, JsonSerializer.Serialize(Data));
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public fields and public properties are written here and private SerializeField fields
        /// are not, unlike Unity's JsonUtility, which skips properties and writes those fields.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, NumberHandling = JsonNumberHandling.AllowReadingFromString };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object o) => JsonSerializer.Serialize(o, o.GetType(), options);
    }
}
