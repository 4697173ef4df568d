// Stand-in for UnityEngine.Debug (Unity engine): the player log, written to standard error.
// Standard output is left for what the player sees. Not the real engine.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>
    /// Unity's Logger also has filterLogType, logHandler and its own Log methods; this stub keeps
    /// only the logEnabled switch.
    /// </summary>
    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        static readonly Logger theLogger = new Logger();

        public static Logger logger => theLogger;
        public static Logger unityLogger => theLogger;

        static void Write(LogType type, string message, string stackTrace = "")
        {
            if (!theLogger.logEnabled) return;
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type + ": ";
            Console.Error.WriteLine(prefix + message);
            if (type == LogType.Exception && stackTrace.Length > 0) Console.Error.WriteLine(stackTrace);
            Application.RaiseLog(message, stackTrace, type);
        }

        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Write(LogType.Log, Text(message));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogError(object message) => Write(LogType.Error, Text(message));

        public static void LogException(Exception exception)
            => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
    }
}
