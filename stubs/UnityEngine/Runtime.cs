// Stand-in for Unity's runtime services (Unity engine): Time (a fixed step a frame), Application
// and Screen, PlayerPrefs (a JSON file in the data folder, written on each change), Resources (what
// the host or a test registered), Debug (the console), Random (seedable) and Input (keys that a
// test presses).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>Game time; advances by StandIn.FrameStep each frame.</summary>
    public static class Time
    {
        private static float _timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = Mathf.Max(0f, value); }
        }

        /// <summary>
        /// Each call is one frame of a fixed step, and realtimeSinceStartup and unscaledTime move
        /// by that same step, unlike Unity, where they follow the wall clock.
        /// </summary>
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            realtimeSinceStartup += step;
            deltaTime = step * _timeScale;
            time += deltaTime;
        }

        internal static void ResetAll()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            _timeScale = 1f;
        }
    }

    public enum ThreadPriority
    {
        Low = 0,
        Normal = 2
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10
    }

    /// <summary>The application: platform, version, data folder, quitting.</summary>
    public static class Application
    {
        internal static string DataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "GameData");

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public delegate void LowMemoryCallback();

        public static event LowMemoryCallback lowMemory;

        public static bool isPlaying { get { return true; } }

        /// <summary>The platform the game believes it runs on (the stand-in plays an Android device).</summary>
        public static RuntimePlatform platform { get; } = RuntimePlatform.Android;

        /// <summary>
        /// This is a fixed value here, where Unity reports the version set for the built app.
        /// </summary>
        public static string version { get; } = "1.0.0";
        public static string identifier { get { return "com.dorlavia.game"; } }
        public static SystemLanguage systemLanguage { get; } = SystemLanguage.English;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(DataDir);
                return DataDir;
            }
        }

        public static string dataPath { get { return Path.Combine(DataDir, "Data"); } }

        /// <summary>
        /// This only logs, and unlike Unity the process keeps running.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("[Application] Quit");
        }

        /// <summary>
        /// This only logs the address, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

        /// <summary>
        /// The device answers with its advertising id (stable, kept in the data folder) and tracking
        /// enabled.
        /// </summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            const string key = "__advertisingIdentifier";
            if (!PlayerPrefs.HasKey(key)) PlayerPrefs.SetString(key, Guid.NewGuid().ToString());
            delegateMethod(PlayerPrefs.GetString(key), true, string.Empty);
            return true;
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>The device screen: a fixed portrait phone screen.</summary>
    public static class Screen
    {
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
        public static ScreenOrientation orientation { get; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>The device: a stable id kept in the data folder.</summary>
    public static class SystemInfo
    {
        /// <summary>
        /// The id is stored as a PlayerPrefs entry, so HasKey and the prefs file show it, unlike
        /// Unity, which reads it from the device.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                const string key = "__deviceUniqueIdentifier";
                if (!PlayerPrefs.HasKey(key)) PlayerPrefs.SetString(key, Guid.NewGuid().ToString("N"));
                return PlayerPrefs.GetString(key);
            }
        }
    }

    /// <summary>Key-value settings kept in PlayerPrefs.json in the data folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JToken> _values;
        private static string _loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.DataDir, "PlayerPrefs.json"); } }

        private static Dictionary<string, JToken> Values
        {
            get
            {
                if (_values == null || _loadedFrom != FilePath) Reload();
                return _values;
            }
        }

        internal static void Reload()
        {
            _loadedFrom = FilePath;
            _values = File.Exists(_loadedFrom)
                ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(_loadedFrom)) ?? new Dictionary<string, JToken>()
                : new Dictionary<string, JToken>();
        }

        private static void Write()
        {
            Directory.CreateDirectory(Application.DataDir);
            // Every Set calls this, so each change reaches the file at once, where Unity writes
            // PlayerPrefs to disk only on Save or when the app quits.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        private static void Set(string key, JToken value)
        {
            Values[key] = value;
            Write();
        }

        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }
        public static void SetString(string key, string value) { Set(key, new JValue(value)); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JToken v;
            return Values.TryGetValue(key, out v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JToken v;
            return Values.TryGetValue(key, out v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void Save() { Write(); }
    }

    /// <summary>Assets by path: what the host or a test registered, else null.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: makes an asset loadable under the given path.</summary>
        public static void Register(string path, Object asset) { _assets[path] = asset; }

        internal static void Clear() { _assets.Clear(); }

        public static Object Load(string path)
        {
            Object asset;
            return _assets.TryGetValue(path, out asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>
        /// The operation is returned already complete, where Unity's finishes in a later frame.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    /// <summary>The log: every line goes to the console.</summary>
    public static class Debug
    {
        private static void Write(string prefix, object message)
        {
            Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write("Error: ", string.Format(format, args)); }

        /// <summary>
        /// Besides printing, the exception is added to StandIn.Exceptions, a list that Unity's
        /// Debug has no counterpart of.
        /// </summary>
        public static void LogException(Exception exception)
        {
            StandIn.Exceptions.Add(exception);
            Write("Exception: ", exception);
        }
    }

    /// <summary>Random numbers; InitState seeds them so that runs repeat.</summary>
    public static class Random
    {
        /// <summary>
        /// The seed is 0 from the start, so runs repeat even without InitState, unlike Unity, whose
        /// start seed varies from run to run.
        /// </summary>
        private static System.Random _random = new System.Random(0);

        public static void InitState(int seed) { _random = new System.Random(seed); }

        public static float value { get { return (float)_random.NextDouble(); } }

        /// <summary>A float in [min, max] (both ends included).</summary>
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }

        /// <summary>An int in [min, max) (max excluded); min when max is not above it.</summary>
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
    }

    public enum KeyCode
    {
        Escape = 27,
        J = 106,
        K = 107
    }

    /// <summary>Keys and pointer; a test presses a key with PressKey (down one frame, up the next).</summary>
    public static class Input
    {
        private static readonly Dictionary<int, List<KeyValuePair<KeyCode, bool>>> _scheduled = new Dictionary<int, List<KeyValuePair<KeyCode, bool>>>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();

        /// <summary>Stand-in only: the key goes down in the next frame and up in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            Schedule(Time.frameCount + 1, key, true);
            Schedule(Time.frameCount + 2, key, false);
        }

        private static void Schedule(int frame, KeyCode key, bool down)
        {
            List<KeyValuePair<KeyCode, bool>> list;
            if (!_scheduled.TryGetValue(frame, out list)) _scheduled[frame] = list = new List<KeyValuePair<KeyCode, bool>>();
            list.Add(new KeyValuePair<KeyCode, bool>(key, down));
        }

        internal static void BeginFrame()
        {
            _down.Clear();
            _up.Clear();
            List<KeyValuePair<KeyCode, bool>> list;
            if (!_scheduled.TryGetValue(Time.frameCount, out list)) return;
            _scheduled.Remove(Time.frameCount);
            foreach (var e in list)
            {
                if (e.Value)
                {
                    _down.Add(e.Key);
                }
                else
                {
                    _up.Add(e.Key);
                }
            }
        }

        internal static void ResetAll()
        {
            _scheduled.Clear();
            _down.Clear();
            _up.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        /// <summary>
        /// This is always zero because the pointer never moves in this stub, unlike Unity's, which
        /// follows the mouse.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }
    }
}
