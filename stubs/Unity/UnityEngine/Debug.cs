// Stand-in for Unity: UnityEngine.Debug (only what the game calls). Messages go to stdout, errors
// and exceptions to stderr; nothing is written while unityLogger.logEnabled is false.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        // The stand-in runs as a release player build.
        public static bool isDebugBuild => false;

        public static void Log(object message) => unityLogger.Write(LogType.Log, message);
        /// <summary>
        /// The context is dropped here, as in the other overloads that take one; Unity uses it to
        /// tie the message to that object in the Editor console.
        /// </summary>
        public static void Log(object message, Object context) => unityLogger.Write(LogType.Log, message);

        public static void LogWarning(object message) => unityLogger.Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => unityLogger.Write(LogType.Warning, message);

        public static void LogError(object message) => unityLogger.Write(LogType.Error, message);
        public static void LogError(object message, Object context) => unityLogger.Write(LogType.Error, message);

        public static void LogWarningFormat(string format, params object[] args) =>
            unityLogger.Write(LogType.Warning, string.Format(format, args));

        public static void LogFormat(LogType logType, LogOption logOptions, Object context, string format, params object[] args) =>
            unityLogger.Write(logType, string.Format(format, args));

        public static void LogException(Exception exception) => unityLogger.Write(LogType.Exception, exception);

        /// <summary>
        /// Failures are written as errors here; Unity logs them with LogType.Assert, which this
        /// stub lacks.
        /// </summary>
        public static void Assert(bool condition, string message)
        {
            if (!condition)
                unityLogger.Write(LogType.Error, "Assertion failed: " + message);
        }
    }

    // Stand-in for Unity's default logger behind Debug.unityLogger.
    public class Logger
    {
        private static readonly object Gate = new object();

        public bool logEnabled { get; set; } = true;

        internal void Write(LogType type, object message)
        {
            if (!logEnabled)
                return;
            string text = message == null ? "Null" : message.ToString();
            lock (Gate)
            {
                switch (type)
                {
                    case LogType.Error:
                    case LogType.Exception:
                        Console.Error.WriteLine("[" + type + "] " + text);
                        break;
                    case LogType.Warning:
                        Console.Out.WriteLine("[Warning] " + text);
                        break;
                    default:
                        Console.Out.WriteLine(text);
                        break;
                }
            }
        }
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum LogOption
    {
        None = 0
    }
}
