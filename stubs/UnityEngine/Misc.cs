// Stand-in for Unity's static services: Time (simulated, 60 frames a second), Input, Screen, Application, PlayerPrefs, Resources, Debug.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        const float FRAME = 1f / 60f;
        internal static double s_time, s_real;
        internal static bool s_inFixed;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// Every frame counts as exactly 1/60 s times timeScale, whatever the wall clock does,
        /// while Unity's deltaTime is the measured frame time.
        /// </summary>
        public static float deltaTime => s_inFixed ? fixedDeltaTime : FRAME * timeScale;
        /// <summary>
        /// This grows by 1/60 s per simulated frame rather than with the wall clock, as it does in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_real;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            s_time += FRAME * timeScale;
            s_real += FRAME;
            frameCount++;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        // Down for the next frame only.
        internal static void PressKey(KeyCode key) => s_pressed.Add(key);

        internal static void BeginFrame()
        {
            s_down.Clear();
            s_down.UnionWith(s_pressed);
            s_pressed.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1080 by 1920 here, while Unity reports the real display size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        static string s_dataPath;

        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version => "1.0.6";
        /// <summary>
        /// This prints the URL to standard output and opens nothing, while Unity hands the URL to
        /// the platform to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[device] open url " + url);

        // GAME_DATA_DIR, else ./savedata; created.
        public static string persistentDataPath
        {
            get
            {
                if (s_dataPath != null) return s_dataPath;
                s_dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "savedata");
                Directory.CreateDirectory(s_dataPath);
                return s_dataPath;
            }
        }
    }

    // One JSON file in persistentDataPath, written on every change. Ints are kept as long, as JSON reads them back.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, object> Prefs => s_prefs ??= File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => Prefs.GetValueOrDefault(key) is long v ? (int)v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.GetValueOrDefault(key) as string ?? defaultValue;
        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static void SetString(string key, string value) => Set(key, value);
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));

        static void Set(string key, object value)
        {
            if (value == null) Prefs.Remove(key);
            else Prefs[key] = value;
            Save();
        }
    }

    // Assets the scene registered under their path, found ignoring case.
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static void Register(string path, Object asset) => s_assets[path] = asset;
        public static Object Load(string path) => s_assets.GetValueOrDefault(path);
        public static T Load<T>(string path) where T : Object => Load(path) is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : Load(path) as T;
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }
}
