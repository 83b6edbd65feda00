// Stand-in for Unity's built-in components and assets that the scripts use: Camera, Canvas, Animator,
// AudioSource/AudioClip, Sprite/SpriteRenderer/Texture2D, ParticleSystem, Collider/Physics, Input,
// and the scenes (UnityEngine.SceneManagement). They keep state; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public float fieldOfView = 60, orthographicSize = 5;
        /// <summary>
        /// Unity casts the ray from the camera through the screen point; this stub starts it at the
        /// point itself and always points it along +z.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) => new Ray(p, Vector3.forward);
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime;
        public bool IsName(string n) => state == n;
    }

    // Retient les déclencheurs, booléens, flottants et le dernier état joué ; normalizedTime va de 0 à 1 en une seconde.
    public class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public string state = "";
        float playedAt;
        public float speed = 1;
        public void SetTrigger(string n) { triggers.Add(n); state = n; playedAt = Time.time; }
        public void ResetTrigger(string n) => triggers.Remove(n);
        public void SetBool(string n, bool v) => bools[n] = v;
        public bool GetBool(string n) => bools.TryGetValue(n, out var v) && v;
        public void SetFloat(string n, float v) => floats[n] = v;
        public float GetFloat(string n) => floats.TryGetValue(n, out var v) ? v : 0;
        public void SetInteger(string n, int v) => floats[n] = v;
        public void Play(string n, int layer = -1, float t = 0) { state = n; playedAt = Time.time - t; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            new AnimatorStateInfo { state = state, normalizedTime = Math.Min(1f, Time.time - playedAt) };
        /// <summary>
        /// Always false here, whereas Unity returns true while a state transition is running.
        /// </summary>
        public bool IsInTransition(int layer) => false;
    }

    public class AudioClip : Object
    {
        public float length = 120f;
    }

    // isPlaying reste vrai pendant la durée du clip après Play.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, mute, playOnAwake;
        float startedAt = -1;
        public bool isPlaying => clip != null && startedAt >= 0 && (loop || Time.time < startedAt + clip.length);
        public void Play() { startedAt = Time.time; if (clip != null) Engine.Print("♪ " + name + " : " + clip.name + " (volume " + volume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + ")"); }
        public void Stop() { startedAt = -1; }
        /// <summary>
        /// Pause ends playback exactly like Stop here and keeps no position, while Unity's Pause
        /// keeps the playback position.
        /// </summary>
        public void Pause() { startedAt = -1; }
        /// <summary>
        /// Empty body: nothing plays, while Unity plays the clip once at the given volume scale.
        /// </summary>
        public void PlayOneShot(AudioClip c, float v = 1) { }
    }

    public class Texture : Object { public int width, height; }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public class Texture2D : Texture
    {
        public FilterMode filterMode;
        public Texture2D() : this(2, 2) { }
        public Texture2D(int w, int h) { width = w; height = h; }
        // Lit la taille d'une image PNG (en-tête IHDR).
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted, and only width and height are read from its header. Unity
            // also loads JPG data and replaces the texture's pixels.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
        public void Apply() { }
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect = new Rect(0, 0, 100, 100);
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite { texture = t, rect = r, name = t?.name };
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu) => Create(t, r, pivot);
    }
    public class Material : Object { public Color color = Color.white; }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public int sortingOrder;
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            internal ParticleSystem ps;
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
        }
        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float f) => new MinMaxCurve { constant = f };
        }
        internal MinMaxCurve startSize = 1f;
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color c) { color = c; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }
        internal MinMaxGradient startColor;
        internal float simulationSpeed = 1;
        internal bool loop, playing;
        public MainModule main => new MainModule { ps = this };
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Clear() { }
    }

    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { }
    public class Collider2D : Component { public bool enabled = true; }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 o, Vector3 d) { origin = o; direction = d; }
    }
    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider?.transform;
        public Vector3 point;
    }

    // Le pilote console choisit ce que touche un clic : Physics.Raycast rend le collider de l'objet cliqué.
    public static class Physics
    {
        /// <summary>
        /// The ray and any max distance are ignored: the hit is the Collider on the active object
        /// the console driver marked as clicked. Unity casts the ray against the scene's colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            var target = Input.clickTarget;
            var col = target && target.activeInHierarchy ? target.GetComponent<Collider>() : null;
            hit = new RaycastHit { collider = col, point = col ? col.transform.position : Vector3.zero };
            return col != null;
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float max) => Raycast(ray, out hit);
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, KeypadEnter, Mouse0, Mouse1
    }

    // Entrées du pilote console : vraies pendant une image.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouseDown = new HashSet<int>();
        internal static GameObject clickTarget;
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);
        /// <summary>
        /// GetKey reads the same one-frame set as GetKeyDown, so a held key counts only on its
        /// frame, while Unity's GetKey stays true as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode k) => keysDown.Contains(k);
        public static bool GetMouseButtonDown(int b) => mouseDown.Contains(b);
        public static bool GetMouseButton(int b) => mouseDown.Contains(b);
        public static bool GetButtonDown(string name) => name == "Submit" && (keysDown.Contains(KeyCode.Return) || keysDown.Contains(KeyCode.KeypadEnter));
        public static float GetAxis(string name) => name switch
        {
            "Horizontal" => (keysDown.Contains(KeyCode.RightArrow) ? 1 : 0) - (keysDown.Contains(KeyCode.LeftArrow) ? 1 : 0),
            "Vertical" => (keysDown.Contains(KeyCode.UpArrow) ? 1 : 0) - (keysDown.Contains(KeyCode.DownArrow) ? 1 : 0),
            _ => 0,
        };
        internal static void EndFrame() { keysDown.Clear(); mouseDown.Clear(); }
        internal static void Clear() { EndFrame(); clickTarget = null; mousePosition = Vector3.zero; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screen, Camera cam, out Vector2 local)
        {
            local = screen - (Vector2)rect.position;
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 world) => world;
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screen)
        {
            var p = screen - (Vector2)rect.position;
            return MathF.Abs(p.x) <= rect.sizeDelta.x / 2 && MathF.Abs(p.y) <= rect.sizeDelta.y / 2;
        }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public void Play() { }
        public void Stop() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public Scene(int index, string name) { buildIndex = index; this.name = name; }
        public int buildIndex { get; }
        public string name { get; }
        public bool isLoaded => buildIndex >= 0;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene s) => sceneLoaded?.Invoke(s, LoadSceneMode.Single);
        internal static void ClearEvents() => sceneLoaded = null;
        public static int sceneCountInBuildSettings => Engine.SceneCount;
        public static Scene GetActiveScene() => Engine.ActiveScene;
        public static void LoadScene(int index) => Engine.RequestLoad(index).progress = 0.9f;
        public static void LoadScene(string name) => LoadScene(Engine.SceneIndex(name));
        public static AsyncOperation LoadSceneAsync(int index) => Engine.RequestLoad(index);
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(Engine.SceneIndex(name));
    }
}
