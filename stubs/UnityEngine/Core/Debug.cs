// Stand-in for the Unity engine (not the engine itself): the log goes to the console.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Debug
    {
        /// <summary>Every message also reaches this event (a test can watch for errors).</summary>
        public static event Action<LogType, string> LogMessage;
        /// <summary>Quiet mode prints nothing for plain logs (the event still fires).</summary>
        public static bool quiet { get; set; } = Environment.GetEnvironmentVariable("UNITY_STUB_QUIET") == "1";

        /// <summary>
        /// Always true in this stub. In Unity this is false in a non-development player build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            LogMessage?.Invoke(type, text);
            if (quiet && type == LogType.Log) return;
            var line = type == LogType.Log ? text : "[" + type + "] " + text;
            if (type == LogType.Log) Console.Out.WriteLine(line); else Console.Error.WriteLine(line);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored here. In Unity, the context object is highlighted when the
        /// message is selected in the editor console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// DrawLine, DrawRay and Break do nothing in this stub. Unity draws the lines in the Scene
        /// view and pauses the editor on Break.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
    }
}
