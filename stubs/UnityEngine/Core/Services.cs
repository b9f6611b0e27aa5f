// Stands in for Unity's Time, Screen, Input, Application, Debug, PlayerPrefs, SystemInfo and small utilities.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This equals unscaledTime, so it moves only when a frame advances and reads the same all
        /// through a frame. Unity's realtimeSinceStartup reads the real clock at each call.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get { return Engine.frameCount; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0, value); } }
        static float s_LevelLoadTime;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * s_TimeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded() { s_LevelLoadTime = time; }
    }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        /// <summary>
        /// The refresh rate is always 60 here, whatever the display. Unity reports the display's
        /// actual rate.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        /// <summary>
        /// The new size shows at once through width and height. In Unity the switch takes effect
        /// only after the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
        public static void SetResolution(int width, int height, FullScreenMode mode) { Screen.width = width; Screen.height = height; fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>No input device is attached: keys, buttons and touches stay released; the Player sends UI events directly.</summary>
    public static class Input
    {
        static readonly bool[] s_Held = new bool[3];
        static readonly int[] s_DownFrame = { -1, -1, -1 }, s_UpFrame = { -1, -1, -1 };

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        /// <summary>
        /// Only buttons 0 to 2 fit the three-slot arrays, so a higher button number throws
        /// IndexOutOfRangeException here. Unity also accepts the extra mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return s_Held[button]; }
        public static bool GetMouseButtonDown(int button) { return s_DownFrame[button] == Engine.frameCount; }
        public static bool GetMouseButtonUp(int button) { return s_UpFrame[button] == Engine.frameCount; }

        /// <summary>The player's mouse: a press or a release between frames is seen by the next frame
        /// (GetMouseButtonDown or GetMouseButtonUp); the button is held from its press to its release.</summary>
        internal static void SetMouseButton(int button, bool pressed)
        {
            if (s_Held[button] == pressed) return;
            s_Held[button] = pressed;
            if (pressed) s_DownFrame[button] = Engine.frameCount + 1;
            else s_UpFrame[button] = Engine.frameCount + 1;
        }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        /// <summary>
        /// An unknown key name gives false here too. Unity throws ArgumentException for a name it
        /// does not know.
        /// </summary>
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(string name) { return false; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, LeftControl = 306, LeftAlt = 308, Mouse0 = 323, Mouse1 = 324
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        static string s_UserRoot;
        internal static bool s_QuitRequested;

        /// <summary>The user's folder that holds the player's data, saves and caches.</summary>
        internal static string userRoot
        {
            get
            {
                if (s_UserRoot == null)
                {
                    var env = Environment.GetEnvironmentVariable("UNITY_PLAYER_DATA");
                    s_UserRoot = string.IsNullOrEmpty(env)
                        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityPlayer", productName)
                        : env;
                }
                return s_UserRoot;
            }
            set { s_UserRoot = value; }
        }

        static string Dir(string sub) { var p = Path.Combine(userRoot, sub).Replace('\\', '/'); Directory.CreateDirectory(p); return p; }

        public static string dataPath { get { return Dir("Data"); } }
        public static string persistentDataPath { get { return Dir("Persistent"); } }
        public static string productName { get; internal set; } = "Civilization";
        public static string identifier { get { return ""; } }
        public static string version { get { return "1.0"; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// This always reports a local network connection, whatever the machine's real state. Unity
        /// reports the actual reachability.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static bool s_QuitPending, s_QuitCancelled;

        /// <summary>The player quits at the end of the frame, after OnApplicationQuit (which may cancel it).</summary>
        public static void Quit() { Quit(0); }
        /// <summary>
        /// exitCode is ignored here. Unity uses it as the exit code of the player process.
        /// </summary>
        public static void Quit(int exitCode) { s_QuitPending = true; }
        [Obsolete] public static void CancelQuit() { s_QuitCancelled = true; }

        internal static void RaiseQuitting() { quitting?.Invoke(); }
        /// <summary>
        /// This only logs the address. Unity hands it to the system's handler, such as the browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            var prefix = type == LogType.Log ? "" : type + ": ";
            Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, type == LogType.Log ? "" : new StackTrace(2, false).ToString(), type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void Break() { }
        /// <summary>The Player stands in for a release build.</summary>
        public static bool isDebugBuild => false;
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return new StackTrace(1, true).ToString(); }
    }

    /// <summary>Kept in a file in the user's folder; every change is written through.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;

        static string FilePath { get { return Path.Combine(Application.userRoot, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                try
                {
                    if (File.Exists(FilePath)) s_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? s_Values;
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        static void Set(string key, string value) { Values[key] = value; Save(); }
        static bool TryGet(string key, char kind, out string value)
        {
            value = null;
            if (!Values.TryGetValue(key, out var v) || v.Length == 0 || v[0] != kind) return false;
            value = v.Substring(1);
            return true;
        }

        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s" + value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return TryGet(key, 'i', out var v) ? int.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return TryGet(key, 'f', out var v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return TryGet(key, 's', out var v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.userRoot);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public enum BatteryStatus { Unknown = 0, Charging = 1, Discharging = 2, NotCharging = 3, Full = 4 }

    public static class SystemInfo
    {
        /// <summary>
        /// This returns the machine name, the same value as deviceName, so two machines with one
        /// name share an identifier. Unity derives it from the hardware.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        /// <summary>
        /// This gives, in MiB, the memory the .NET GC reports as available, which a container or
        /// memory limit can lower. Unity reports the installed physical memory.
        /// </summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// This gives the process architecture name rather than Unity's processor model
        /// description.
        /// </summary>
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return ""; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "Null"; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static bool supportsShadows { get { return false; } }
        public static bool supportsImageEffects { get { return false; } }
        public static float batteryLevel { get { return -1f; } }
        public static BatteryStatus batteryStatus { get { return BatteryStatus.Unknown; } }
    }

    public class GUIUtility
    {
        /// <summary>The clipboard: kept in memory.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
