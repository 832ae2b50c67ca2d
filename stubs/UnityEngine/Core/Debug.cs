// Stand-in for Unity's Debug and LogType: headless, prints every message to standard error (standard output is left
// to the start's screen) and never throws; every message also goes to Application.logMessageReceivedThreaded.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        private static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? string.Empty : type + ": ";
            try
            {
                Console.Error.WriteLine(prefix + text);
                Application.RaiseLog(text, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in a log handler: " + e);
            }
        }

        private static string Format(string format, object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                // A malformed format logs as written, while Unity's format methods let the
                // FormatException reach the caller.
                return format;
            }
        }

        /// <summary>
        /// Unity's overloads taking a context Object are absent, so calls that pass one do not
        /// compile.
        /// </summary>
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, Format(format, args)); }
        public static void LogAssertion(object message) { Write(LogType.Assert, message); }
        public static void LogAssertionFormat(string format, params object[] args) { Write(LogType.Assert, Format(format, args)); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception == null ? "Null" : exception.GetType().FullName + ": " + exception.Message, exception == null ? string.Empty : exception.StackTrace ?? string.Empty);
            if (exception != null)
            {
                Console.Error.WriteLine(exception.StackTrace);
            }
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message);
            }
        }

        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                Write(LogType.Assert, Format(format, args));
            }
        }
    }
}
