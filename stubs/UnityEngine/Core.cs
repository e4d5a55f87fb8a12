// Stand-in for Unity's runtime services: Time, Application, Debug, Screen, SystemInfo, Input (set by
// the console and tests), Camera (plain world↔screen mapping), and the data-holding components that
// do nothing headless (physics 2D, audio, animation, sprites): they keep the values they are given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static float dt, udt;
        internal static bool inFixed;
        public static float timeScale { get; set; } = 1f;
        /// <summary>The frame's time × timeScale (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; private set; }
        public static float fixedTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        internal static void BeginFrame(float frameSeconds)
        {
            frameCount++;
            udt = frameSeconds;
            dt = frameSeconds * timeScale;
            time += dt;
            unscaledTime += udt;
        }
        internal static void ResetAll() { dt = udt = time = fixedTime = unscaledTime = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; inFixed = false; }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath;
        /// <summary>A setting; WindowsEditor by default, as in the editor's play mode.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
        /// <summary>A setting; by default a folder under the temp dir (made on first use).</summary>
        public static string persistentDataPath
        {
            get
            {
                dataPath ??= Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set => dataPath = value;
        }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>Calls a page's JavaScript function on WebGL: here only logged.</summary>
        public static void ExternalCall(string functionName, params object[] args) =>
            Debug.Log($"Application.ExternalCall {functionName}({string.Join(", ", args.Select(a => a?.ToString()))})");
        internal static void ResetAll() { platform = RuntimePlatform.WindowsEditor; targetFrameRate = -1; internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    public static class Debug
    {
        static readonly object gate = new object();
        public static bool isDebugBuild => true;
        static void Write(string s) { lock (gate) Console.Out.WriteLine(s); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Write("Exception: " + e);
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class SystemInfo
    {
        /// <summary>Stable for this machine and user, as a device's id is.</summary>
        public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(
            System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    /// <summary>Keys and mouse as the console or a test sets them (SetKey, SetMouseButton,
    /// mousePosition); Down/Up are true in the first frame after the change.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>(), upFrame = new Dictionary<KeyCode, int>();
        public static Vector3 mousePosition { get; set; }

        static int NextFrame => Time.frameCount + (Engine.inFrame ? 0 : 1);
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key)) downFrame[key] = NextFrame;
            if (!down && held.Remove(key)) upFrame[key] = NextFrame;
        }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out int f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => upFrame.TryGetValue(key, out int f) && f == Time.frameCount;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        internal static void EndFrame() { }
        internal static void ResetAll() { held.Clear(); downFrame.Clear(); upFrame.Clear(); mousePosition = Vector3.zero; }
    }

    /// <summary>Renders nothing. World↔screen is a plain mapping: the screen's centre is the
    /// camera's position, orthographicSize world units up from it is the top edge.</summary>
    public class Camera : Behaviour
    {
        static Camera placeholder;
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get; set; } = 16f / 9f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera in the scene, else a placeholder one kept outside the scene.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.SceneObjects())
                    if (g.activeInHierarchy)
                        foreach (Component c in g.components)
                            if (c is Camera cam && cam.enabled) return cam;
                if (Object.IsNull(placeholder)) // kept outside the scene, as a prefab asset is: no Find sees it
                    Engine.Build(() => { var g = new GameObject("Main Camera") { assetRoot = true }; return placeholder = g.AddComponent<Camera>(); });
                return placeholder;
            }
        }
        internal static void ResetAll() => placeholder = null;

        float UnitsPerPixel => orthographicSize * 2f / Screen.height;
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3((s.x - Screen.width / 2f) * UnitsPerPixel + c.x, (s.y - Screen.height / 2f) * UnitsPerPixel + c.y, s.z + c.z);
        }
        /// <summary>Draws nothing: a target texture keeps blank pixels.</summary>
        public void Render() { }
    }

    // ------------------------------------------------------------------ physics 2D: values only

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        /// <summary>Nothing moves: the force is not applied.</summary>
        public void AddForce(Vector2 force) { }
    }
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        internal Vector2 Centre => (Vector2)transform.position + new Vector2(offset.x * transform.lossyScale.x, offset.y * transform.lossyScale.y);
        public virtual bool OverlapPoint(Vector2 point) => false;
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override bool OverlapPoint(Vector2 p) =>
            Mathf.Abs(p.x - Centre.x) <= Mathf.Abs(size.x * transform.lossyScale.x) / 2 && Mathf.Abs(p.y - Centre.y) <= Mathf.Abs(size.y * transform.lossyScale.y) / 2;
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public override bool OverlapPoint(Vector2 p) =>
            (p - Centre).magnitude <= radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
    }
    /// <summary>A collision as the engine would report it; scripts' handlers are called by their own code or tests.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public Rigidbody2D rigidbody => collider?.attachedRigidbody;
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Transform transform => collider?.transform;
        public Vector2 point { get; set; }
        public static implicit operator bool(RaycastHit2D h) => !Object.IsNull(h.collider);
    }
    /// <summary>No physics: a ray of zero direction (a point query, as a tap uses it) finds the
    /// enabled collider of an active object at that point; any other ray hits nothing.</summary>
    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            if (direction != Vector2.zero) return default;
            Collider2D hit = Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>())
                .FirstOrDefault(c => c.enabled && c.OverlapPoint(origin));
            return hit == null ? default : new RaycastHit2D { collider = hit, point = origin };
        }
    }

    // ------------------------------------------------------------------ rendering and audio: values only

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material { get; set; }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Silent: play, pause and stop only change the state it reports.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Plays nothing; only reports that it was asked to.</summary>
    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public void Stop() => isPlaying = false;
    }
}
