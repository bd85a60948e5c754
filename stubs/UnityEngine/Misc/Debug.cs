// Stand-in for UnityEngine.Debug, ILogger and LogType (console logging; debug drawing draws nothing).
using System;
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert (1) and Exception (4); this stub defines only Error, Warning
    /// and Log.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        static readonly Logger logger = new Logger();

        static Debug()
        {
            EngineLoop.Resetting += () => logger.logEnabled = true;
        }

        public static ILogger unityLogger { get { return logger; } }

        public static void Log(object message) { Write(LogType.Log, ToText(message)); }
        public static void LogWarning(object message) { Write(LogType.Warning, ToText(message)); }
        public static void LogError(object message) { Write(LogType.Error, ToText(message)); }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(CultureInfo.InvariantCulture, format, args));
        }

        // Debug lines are only drawn in Unity's scene view; headless they draw nothing.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        static string ToText(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        // Messages go out only while the logger is enabled: plain logs to standard output, warnings
        // and errors to standard error; then Application.logMessageReceived is raised.
        static void Write(LogType type, string text)
        {
            if (!logger.logEnabled)
            {
                return;
            }
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + text);
            }
            if (Application.HasLogListeners)
            {
                string stackTrace = new StackTrace(2, true).ToString();
                Application.RaiseLogMessage(text, stackTrace, type);
            }
        }
    }
}
