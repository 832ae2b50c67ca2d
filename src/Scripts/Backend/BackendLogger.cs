using System.Diagnostics;
using TaltaTix.Log;

namespace TaltaTix.Backend
{
    internal static class BackendLogger
    {
        private const LogChannel backendChannel = LogChannel.Backend;

        internal static void Log(ConnectionType connectionType, LogLevel level, string message)
        {
#if TA_DEBUG_LOG
            switch (level)
            {
                case LogLevel.Disabled:
                    break;
                case LogLevel.Trace:
                case LogLevel.Debug:
                    ValriVex.Log(backendChannel, FormatMessage(message, connectionType));
                    break;
                case LogLevel.Info:
                    ValriVex.LogWarning(backendChannel, FormatMessage(message, connectionType));
                    break;
                case LogLevel.Warning:
                    ValriVex.LogWarning(backendChannel, FormatMessage(message, connectionType));
                    break;
                case LogLevel.Error:
                    ValriVex.LogError(backendChannel, FormatMessage(message, connectionType));
                    break;
                case LogLevel.Fatal:
                    ValriVex.LogError(backendChannel, FormatMessage(message, connectionType));
                    break;
                default:
                    Debug.Assert(false, "Invalid log level!");
                    break;
            }
#endif
        }

        internal static void Log(ConnectionType connectionType, string message)
        {
#if TA_DEBUG_LOG
            ValriVex.Log(backendChannel, FormatMessage(message, connectionType));
#endif
        }

        internal static void LogFormat(ConnectionType connectionType, string format, params object[] args)
        {
            Log(connectionType, string.Format(format, args));
        }

        internal static void LogError(ConnectionType connectionType, string message)
        {
#if TA_DEBUG_LOG
            BackendLogger.Log(connectionType, LogLevel.Error, message);
#endif
        }

        internal static void LogErrorFormat(ConnectionType connectionType, string format, params object[] args)
        {
            LogError(connectionType, string.Format(format, args));
        }

        private static string FormatMessage(string message, ConnectionType connectionType)
        {
            return $"[{connectionType}] {message}";
        }
    }
}
