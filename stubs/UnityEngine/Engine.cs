// Stand-in for the Unity engine's static services: Time, Input, Screen, Application, PlayerPrefs, Debug and scene loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedTime { get { return time; } }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime; unscaledTime += dt; realtimeSinceStartup += dt; timeSinceLevelLoad += deltaTime;
            frameCount++;
        }
        internal static void LevelLoaded() { timeSinceLevelLoad = 0; }
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
            frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f;
        }
    }

    public enum KeyCode { None, Space, Escape, Return, A, D, S, W, LeftArrow, RightArrow, UpArrow, DownArrow }
    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
    public struct LocationInfo { public float latitude, longitude, altitude, horizontalAccuracy; public double timestamp; }

    /// <summary>The device's location service; off unless the host or a test turns it on.</summary>
    public class LocationService
    {
        public bool isEnabledByUser;
        public LocationServiceStatus status = LocationServiceStatus.Stopped;
        public LocationInfo lastData;
        /// <summary>
        /// Sets the final status at once, unlike Unity, where Start leaves the service Initializing
        /// for a while before it runs.
        /// </summary>
        public void Start() { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    /// <summary>Input as the host or a test sets it before each frame.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], wasHeld = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static LocationService location { get; private set; } = new LocationService();
        public static bool touchSupported { get { return false; } }

        public static void SetMouseButton(int button, bool down) { held[button] = down; }
        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return held[button] && !wasHeld[button]; }
        public static bool GetMouseButtonUp(int button) { return !held[button] && wasHeld[button]; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        internal static void BeginFrame() { }
        internal static void EndFrame() { Array.Copy(held, wasHeld, 3); }
        internal static void Reset()
        {
            Array.Clear(held, 0, 3); Array.Clear(wasHeld, 0, 3); keys.Clear();
            mousePosition = Vector3.zero; acceleration = Vector3.zero; location = new LocationService();
        }
    }

    public struct Resolution { public int width, height, refreshRate; }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 800;
        /// <summary>
        /// The refresh rate is fixed at 60 here, unlike Unity, which reports the display's own
        /// rate.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        /// <summary>
        /// Fixed at 160 in this stub, unlike Unity, which reports the device's screen density (0
        /// when unknown).
        /// </summary>
        public static float dpi { get { return 160; } }
        internal static void Reset() { width = 1280; height = 800; }
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, WindowsPlayer, LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static bool isEditor { get; set; }
        public static bool isPlaying { get; set; } = true;
        public static bool isMobilePlatform { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string dataPath { get; set; } = "Assets";
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
        public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
        /// <summary>
        /// Only broadcasts OnApplicationQuit in this stub; Unity's Quit also ends the player (and
        /// is ignored in the editor).
        /// </summary>
        public static void Quit() { FrameLoop.Broadcast("OnApplicationQuit"); }
        /// <summary>
        /// Only logs the address, unlike Unity, which opens it in the device's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        internal static void Reset() { isEditor = false; isPlaying = true; isMobilePlatform = false; platform = RuntimePlatform.LinuxPlayer; dataPath = "Assets"; }
    }

    /// <summary>Saved settings: held in memory, written on Save to the file the host names, read back at the next start.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        /// <summary>Names the file Save writes to and loads what it holds.</summary>
        public static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                var p = line.Split('\t');
                if (p.Length < 3) continue;
                string value = Uri.UnescapeDataString(p[2]);
                values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
                    : p[0] == "f" ? (object)float.Parse(value, CultureInfo.InvariantCulture) : value;
            }
        }
        public static void Save()
        {
            if (file == null) return;
            File.WriteAllLines(file, values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t"
                + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        internal static void Reset() { values.Clear(); file = null; }
    }

    public static class Debug
    {
        /// <summary>When false the log is kept quiet (tests); errors are still counted.</summary>
        public static bool echo = true;
        public static readonly List<string> errors = new List<string>();
        public static void Log(object message) { if (echo) Console.WriteLine(message); }
        public static void LogWarning(object message) { if (echo) Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { errors.Add(Convert.ToString(message)); if (echo) Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { LogError(e.ToString()); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        /// <summary>
        /// Does nothing here, unlike Unity, which pauses the editor.
        /// </summary>
        public static void Break() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool IsValid() { return name != null; }
    }

    public enum LoadSceneMode { Single, Additive }

    /// <summary>Scene loading: a scene here is whatever the builder the host registered makes for its name.</summary>
    public static class SceneManager
    {
        static Scene active = new Scene { name = "", buildIndex = -1 };
        static string pending;
        /// <summary>Scene names in build order (for build indexes).</summary>
        public static List<string> buildScenes = new List<string>();
        /// <summary>Builds a scene's objects by name; set by the host (or a test).</summary>
        public static Action<string> sceneBuilder;
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(int index) { LoadScene(buildScenes[index]); }
        public static void LoadScene(string name)
        {
            pending = name;
            // Outside a frame the load finishes at once, unlike Unity, which completes a LoadScene
            // in a later frame.
            if (!FrameLoop.inFrame) FinishPendingLoad();
        }
        /// <summary>
        /// The mode is ignored, so an additive load replaces the scene and sceneLoaded reports
        /// Single, unlike Unity, which keeps the loaded scenes when adding one.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) { LoadScene(name); }

        internal static void FinishPendingLoad()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            FrameLoop.UnloadScene();
            active = new Scene { name = name, buildIndex = buildScenes.IndexOf(name) };
            Time.LevelLoaded();
            sceneBuilder?.Invoke(name);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
        internal static void Reset() { active = new Scene { name = "", buildIndex = -1 }; pending = null; sceneBuilder = null; sceneLoaded = null; buildScenes = new List<string>(); }
    }
}
