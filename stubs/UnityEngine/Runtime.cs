// Stand-in for Unity's runtime services (Unity engine): Time (a fixed step a frame), Application
// and Screen, PlayerPrefs (a JSON file in the data folder, written on each change), Resources (what
// the host or a test registered), Debug (the console), Random (seedable) and Input (keys that a
// test presses).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = Mathf.Max(0f, value); }
        }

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
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Czech = 7,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Polish = 27,
        Portuguese = 28,
        Russian = 30,
        Slovak = 32,
        Spanish = 34,
        Unknown = 42
    }

    /// <summary>The application: platform, version, data folder, quitting.</summary>
    public static class Application
    {
        internal static string DataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "GameData");

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public delegate void LowMemoryCallback();

        public static event LowMemoryCallback lowMemory;

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }

        /// <summary>The platform the game believes it runs on (the stand-in plays an Android device).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static string version { get; set; } = "1.0.0";
        public static string identifier { get { return "com.dorlavia.game"; } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return "DorlaVia"; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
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
        public static string temporaryCachePath { get { return Path.Combine(DataDir, "Cache"); } }
        public static string streamingAssetsPath { get { return Path.Combine(DataDir, "StreamingAssets"); } }

        /// <summary>True once Quit was called.</summary>
        public static bool QuitRequested { get; private set; }

        public static void Quit()
        {
            Debug.Log("[Application] Quit");
            QuitRequested = true;
        }

        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

        /// <summary>
        /// A mobile device answers with its advertising id (stable, kept in the data folder) and
        /// tracking enabled; other platforms have none and refuse the request.
        /// </summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            if (!isMobilePlatform) return false;
            const string key = "__advertisingIdentifier";
            if (!PlayerPrefs.HasKey(key)) PlayerPrefs.SetString(key, Guid.NewGuid().ToString());
            delegateMethod(PlayerPrefs.GetString(key), true, string.Empty);
            return true;
        }

        /// <summary>Stand-in only: raises lowMemory as the OS would.</summary>
        public static void RaiseLowMemory()
        {
            if (lowMemory != null) lowMemory();
        }
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>The device screen: a fixed portrait phone screen.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get { return 420f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }

    /// <summary>The device: a stable id kept in the data folder.</summary>
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                const string key = "__deviceUniqueIdentifier";
                if (!PlayerPrefs.HasKey(key)) PlayerPrefs.SetString(key, Guid.NewGuid().ToString("N"));
                return PlayerPrefs.GetString(key);
            }
        }

        public static string deviceModel { get { return "StandIn Device"; } }
        public static string deviceName { get { return "StandIn"; } }
        public static string operatingSystem { get { return "Android OS 13 / API-33"; } }
        public static int systemMemorySize { get { return 4096; } }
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
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        private static void Set(string key, JToken value)
        {
            Values[key] = value;
            Write();
        }

        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }
        public static void SetFloat(string key, float value) { Set(key, new JValue(value)); }
        public static void SetString(string key, string value) { Set(key, new JValue(value)); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JToken v;
            return Values.TryGetValue(key, out v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            JToken v;
            return Values.TryGetValue(key, out v) && v.Type == JTokenType.Float ? v.Value<float>() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JToken v;
            return Values.TryGetValue(key, out v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Write();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }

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

        public static Object Load(string path, Type systemTypeInstance)
        {
            var asset = Load(path);
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var prefix = path.TrimEnd('/') + "/";
            return _assets.Where(p => p.Key == path || p.Key.StartsWith(prefix)).Select(p => p.Value).OfType<T>().ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { asset = Load<T>(path) };
            request.Complete();
            return request;
        }

        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    /// <summary>An asynchronous Resources load.</summary>
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    /// <summary>The log: every line goes to the console.</summary>
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        private static void Write(LogType type, object message)
        {
            var text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Warning: Console.WriteLine("Warning: " + text); break;
                case LogType.Error:
                case LogType.Assert: Console.WriteLine("Error: " + text); break;
                case LogType.Exception: Console.WriteLine("Exception: " + text); break;
                default: Console.WriteLine(text); break;
            }
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            StandIn.Exceptions.Add(exception);
            Write(LogType.Exception, exception);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, message);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    /// <summary>Random numbers; InitState seeds them so that runs repeat.</summary>
    public static class Random
    {
        private static System.Random _random = new System.Random(0);

        public static void InitState(int seed) { _random = new System.Random(seed); }

        public static float value { get { return (float)_random.NextDouble(); } }

        /// <summary>A float in [min, max] (both ends included).</summary>
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }

        /// <summary>An int in [min, max) (max excluded); min when max is not above it.</summary>
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }

        public static Vector2 insideUnitCircle
        {
            get
            {
                var a = value * Mathf.PI * 2f;
                var r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        J = 106,
        K = 107,
        S = 115,
        W = 119,
        Mouse0 = 323
    }

    /// <summary>Keys and pointer; a test presses a key with PressKey (down one frame, up the next).</summary>
    public static class Input
    {
        private static readonly Dictionary<int, List<KeyValuePair<KeyCode, bool>>> _scheduled = new Dictionary<int, List<KeyValuePair<KeyCode, bool>>>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();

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
                    _held.Add(e.Key);
                }
                else
                {
                    _up.Add(e.Key);
                    _held.Remove(e.Key);
                }
            }
        }

        internal static void ResetAll()
        {
            _scheduled.Clear();
            _down.Clear();
            _up.Clear();
            _held.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
    }
}
