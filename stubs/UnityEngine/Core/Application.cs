// Stand-in for the Unity engine (not the engine itself): the application, the device and the host's input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static partial class Application
    {
        /// <summary>A real folder: UNITY_PERSISTENT_DATA_PATH, else a folder under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ArenaStarsPlayer");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }

        /// <summary>UNITY_PLATFORM names the platform the host plays (Android by default, the game's target; Editor the editor on Linux).</summary>
        public static RuntimePlatform platform
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                if (name == "Editor") return RuntimePlatform.LinuxEditor;
                return Enum.TryParse(name, out RuntimePlatform p) ? p : RuntimePlatform.Android;
            }
        }
        /// <summary>
        /// Always false in this stub, even when platform reports LinuxEditor, unlike Unity, which
        /// returns true inside its editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static string version { get; set; } = "1.0";
        public static string identifier { get { return "com.arena.stars"; } }
        public static int targetFrameRate { get; set; } = 60;
        public static bool runInBackground { get; set; }
        /// <summary>The device's language: UNITY_SYSTEM_LANGUAGE names it (English by default).</summary>
        public static SystemLanguage systemLanguage { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>No browser is started: the address is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>The host ends the program (its quit command); the game can't.</summary>
        public static void Quit() { }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static partial class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>The screen of a portrait phone; nothing is drawn.</summary>
    public static partial class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        /// <summary>
        /// A fixed 320 in this stub, whatever the device; Unity reports the device's own dpi.
        /// </summary>
        public static float dpi { get { return 320f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        /// <summary>
        /// The whole screen in this stub; on devices with notches or rounded corners, Unity returns
        /// a smaller rectangle.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        /// <summary>
        /// The fullscreen argument is ignored in this stub, which only stores the width and height.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static partial class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("UNITY_DEVICE_ID") ?? Environment.MachineName; } }
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>Input as the host feeds it: a pointer position, buttons and keys pressed for one frame.</summary>
    public static partial class Input
    {
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        /// <summary>
        /// Always 0 in this stub, so no touches are ever reported and code falls back to mouse
        /// input; Unity counts the fingers touching the screen.
        /// </summary>
        public static int touchCount { get { return 0; } }

        /// <summary>The host presses a key in the coming frame and lets it go in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            downFrame[key] = Time.frameCount + 1;
            upFrame[key] = Time.frameCount + 2;
            held.Add(key);
        }

        static bool At(Dictionary<KeyCode, int> frames, KeyCode key) { return frames.TryGetValue(key, out var f) && f == Time.frameCount; }
        public static bool GetKeyDown(KeyCode key) { return At(downFrame, key); }
        public static bool GetKeyUp(KeyCode key) { if (At(upFrame, key)) { held.Remove(key); return true; } return false; }
        public static bool GetKey(KeyCode key) { return held.Contains(key) && (!upFrame.TryGetValue(key, out var f) || Time.frameCount < f); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
    }
}
