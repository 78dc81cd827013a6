// Part of the stand-in of the Unity engine: Debug and its logger; writes to the console, keeps errors in EngineHost.Errors.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(object message);
        void Log(LogType logType, object message);
        void LogError(string tag, object message);
        void LogWarning(string tag, object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;

        bool Allowed(LogType t) { return logEnabled && (t == LogType.Exception || t <= filterLogType); }

        public void Log(object message) { Log(LogType.Log, message); }

        public void Log(LogType logType, object message)
        {
            if (Allowed(logType))
                Debug.Write(logType, Debug.Str(message));
        }

        public void LogError(string tag, object message) { Log(LogType.Error, tag + ": " + Debug.Str(message)); }

        public void LogWarning(string tag, object message) { Log(LogType.Warning, tag + ": " + Debug.Str(message)); }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (Allowed(logType))
                Debug.Write(logType, string.Format(format, args));
        }

        public void LogException(Exception exception, Object context)
        {
            if (logEnabled)
                Debug.Write(LogType.Exception, exception.ToString());
        }
    }

    public static class Debug
    {
        static readonly Logger s_Logger = new Logger();

        public static ILogger unityLogger { get { return s_Logger; } }

        internal static string Str(object message) { return message == null ? "Null" : message.ToString(); }

        internal static void Write(LogType type, string text)
        {
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                EngineHost.Errors.Add(text);
                Console.Error.WriteLine((type == LogType.Exception ? "Exception: " : "Error: ") + text);
            }
            else
            {
                Console.WriteLine((type == LogType.Warning ? "Warning: " : "") + text);
            }
            Application.RaiseLog(text, type == LogType.Exception ? text : "", type);
        }

        public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
        /// <summary>
        /// This and every other overload that takes a context drops the object and logs as if none
        /// were given, whereas Unity passes the context on to its log handler so that the message
        /// is linked to that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Log, null, format, args); }
        public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
        public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Error, null, format, args); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }
        public static void LogException(Exception exception) { s_Logger.LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void LogAssertion(object message) { s_Logger.Log(LogType.Assert, message); }

        /// <summary>
        /// Both Assert overloads check and log in every build here, whereas Unity marks
        /// Debug.Assert conditional on UNITY_ASSERTIONS, so without that symbol the call and the
        /// evaluation of its arguments are compiled away.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition)
                s_Logger.Log(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                s_Logger.Log(LogType.Assert, message);
        }
    }
}
