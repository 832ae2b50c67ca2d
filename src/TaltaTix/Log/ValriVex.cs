/*
 * Static logger that filters messages by level and channel, stores accepted ones in a bounded
 * in-memory history and forwards them to Unity's console. Log checks the enable flag, channel mask
 * and minimum level, may append a stack trace, adds the entry to TALogDataCollection and then
 * calls the matching Debug method. The collection evicts its oldest entries at the maximum count
 * and raises add and remove events, which the static constructor wires to the public LogAdded and
 * LogRemoved events. The stored history can be read, saved to a file or mailed as plain text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using TaltaTix.Email;
using TaltaTix.IO;
using TaltaTix.Utilities;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Log
{
    public static class ValriVex
    {
        // Log Data
        private class TALogDataCollection
        {
            public TALogDataCollection()
            {
                CreateNewLogCollection();
            }

            public event Action<int, LogLevel, string> LogDataAdded;
            public event Action<int> LogDataRemoved;

            public void AddLog(string message, LogLevel level, DateTime time)
            {
                // Eviction runs before the add, so the count never exceeds the maximum afterwards;
                // with the default 255, adding a 256th entry first removes the entry with id 0.
                AutoRemoveOldest();

                // Ids rise by one per entry and restart at 0 on Clear.
                var id = currentID++;

                var log = new TALogData(id, message, level, time);

                allLogs.AddLast(log);
                logsByLevel[(int)level].AddLast(log);

                // Raised without a null check; the outer static constructor subscribes to both
                // events, so they always have a handler.
                LogDataAdded(id, level, message);
            }

            public void SetMaximumLogCount(int count)
            {
                // Only stored here; a lower limit takes effect on the next AddLog, which removes
                // entries until the count is below it.
                maximumLogCount = count;
            }

            public int GetMaximumLogCount()
            {
                return maximumLogCount;
            }

            /// <summary>
            /// Returns the current list itself; after Clear it no longer reflects the store, which
            /// then uses new lists.
            /// </summary>
            public IEnumerable<TALogData> GetAllLog()
            {
                return allLogs;
            }

            public IEnumerable<TALogData> GetAllLogByLevel(LogLevel level)
            {
                return logsByLevel[(int)level];
            }

            public string GetAllLogAsText()
            {
                // 65535 is only the starting capacity; the builder grows if the text is longer.
                StringBuilder builder = new StringBuilder(65535);

                foreach (var log in allLogs)
                {
                    // Each entry's message goes on its own line, without time or level.
                    builder.AppendLine(log.Message);
                }
                return builder.ToString();
            }

            public string GetAllLogByLevelAsText(LogLevel level)
            {
                StringBuilder builder = new StringBuilder(65535);

                foreach (var log in logsByLevel[(int)level])
                {
                    builder.AppendLine(log.Message);
                }
                return builder.ToString();
            }

            public void Clear()
            {
                // New lists are swapped in on the same object, so the event subscriptions made in
                // the static constructor are kept.
                CreateNewLogCollection();
            }

            private void AutoRemoveOldest()
            {
                while (allLogs.Count >= maximumLogCount)
                {
                    var id = allLogs.First.Value.ID;

                    // Both lists hold entries in insertion order, so the oldest entry overall is
                    // also first in its level's list and can be removed from the front.
                    logsByLevel[(int)allLogs.First.Value.Level].RemoveFirst();
                    allLogs.RemoveFirst();

                    LogDataRemoved(id);
                }
            }

            private void CreateNewLogCollection()
            {
                allLogs = new LinkedList<TALogData>();
                logsByLevel = new Dictionary<int, LinkedList<TALogData>>();

                var levels = Enum.GetValues(typeof(LogLevel));

                // One list per LogLevel value, keyed by its integer, so every level has a list
                // before anything is logged at it.
                foreach (LogLevel level in levels)
                {
                    logsByLevel.Add((int)level, new LinkedList<TALogData>());
                }

                currentID = 0;
            }

            private int maximumLogCount = 255;
            private int currentID;
            private LinkedList<TALogData> allLogs;
            private Dictionary<int, LinkedList<TALogData>> logsByLevel;
        }

        // Logic
        private static bool isEnable = false;
        /// <summary>
        /// Messages below this level are dropped; levels are compared by enum value.
        /// </summary>
        private static LogLevel acceptLevel = LogLevel.Verbose;
        private static LogChannel acceptChannel = LogChannel.All;
        private static TALogDataCollection logDatas = new TALogDataCollection();
        /// <summary>
        /// Messages at or above this level get a stack trace appended.
        /// </summary>
        private static LogLevel stackTraceLevel = LogLevel.Warning;
        private static Dictionary<LogChannel, Color> logChannelColor = new Dictionary<LogChannel, Color>();

        static ValriVex()
        {
            logDatas.LogDataRemoved += OnLogDataRemoved;
            logDatas.LogDataAdded += OnLogDataAdded;
        }

        //Events
        public static event Action<int> LogRemoved;
        public static event Action<int, LogLevel, string> LogAdded;
        public static event Action LogCleared;
        public static event Action<int> MaximumLogCountChanged;

        // API

        public static void SetMaximumLogCount(int count)
        {
            logDatas.SetMaximumLogCount(count);
            // ValriVexUIManager resizes its row pool from this event.
            if(MaximumLogCountChanged != null)
            {
                MaximumLogCountChanged(count);
            }
            
        }

        public static int GetMaximumLogCount()
        {
            return logDatas.GetMaximumLogCount();
        }

        public static void SetEnable(bool enable)
        { 
            isEnable = enable;
        }

        public static bool IsEnabled()
        {
            return isEnable;
        }

        public static void SetAcceptableLogLevel(LogLevel level)
        {
            acceptLevel = level;
        }

        public static LogLevel GetAcceptableLogLevel()
        {
            return acceptLevel;
        }

        public static void SetAcceptableLogChannel(LogChannel channel)
        {
            acceptChannel = channel;
        }

        public static void AddAcceptableLogChannel(LogChannel channel)
        {
            // Channels are bit flags: adding ORs the bits in, removing clears them, so several
            // channels can be accepted at once.
            SetAcceptableLogChannel(acceptChannel | channel);
        }

        public static void RemoveAcceptableLogChannel(LogChannel channel)
        {
            SetAcceptableLogChannel(acceptChannel & (~channel));
        }

        public static LogChannel GetAcceptableLogChannel()
        {
            return acceptChannel;
        }

        public static void SetAcceptableStackTraceLevel(LogLevel level)
        {
            stackTraceLevel = level;
        }

        public static LogLevel GetAcceptableStackTraceLevel()
        {
            return stackTraceLevel;
        }

        public static IEnumerable<TALogData> GetAllLogs()
        {
            return logDatas.GetAllLog();
        }

        public static IEnumerable<TALogData> GetAllLogsByLevel(LogLevel level)
        {
            return logDatas.GetAllLogByLevel(level);
        }

        public static string GetAllLogsAsText()
        {
            return logDatas.GetAllLogAsText();
        }

        public static string GetAllLogsByLevelAsText(LogLevel level)
        {
            return logDatas.GetAllLogByLevelAsText(level);
        }

        public static void SaveLog(string path)
        {
            FileWrapper.Save(path, GetAllLogsAsText());
        }

        public static void SaveLogByLevel(string path, LogLevel level)
        {
            FileWrapper.Save(path, GetAllLogsByLevelAsText(level));
        }

        public static bool SendMail(string senderEmail, string senderPassword, string subject, params string[] receivers)
        {
            return EmailManager.SendEmail(senderEmail, senderPassword,
                                          subject, GetAllLogsAsText(), receivers);
        }

        public static bool SendMail(EmailSenderConfig senderConfig, string subject, params string[] receivers)
        {
            return EmailManager.SendEmail(senderConfig, subject, GetAllLogsAsText(), receivers);
        }

        public static void SetColor(LogChannel channel, Color color)
        {
            logChannelColor[channel] = color;
        }

        public static void ClearLog()
        {
            // Only LogCleared is raised; no LogRemoved event fires for the discarded entries.
            logDatas.Clear();
            if (LogCleared != null)
            {
                LogCleared.Invoke();
            }
        }

        // Log

        [Conditional("ENABLE_LOG")]
        public static void Log(LogLevel level, LogChannel channel, string message)
        {
            // Calls to this method are removed at compile time unless ENABLE_LOG is defined where
            // they are compiled. A message passes only when logging is enabled, its channel shares
            // a bit with the accepted mask and its level is at least acceptLevel.
            if (!isEnable || (acceptChannel & channel) == 0 || level < acceptLevel)
            {
                return;
            }

            if (level >= stackTraceLevel)
            {
                // The trace becomes part of both the stored and the printed message.
                message += Environment.NewLine + GetStackTrace();
            }

            // While GameRestart reports a restart, the message still reaches Unity's console but
            // is not kept in the history.
            if (!GameRestart.IsRestarting)
            {
                DateTime time = DateTime.Now;
                logDatas.AddLog(message, level, time);
            }

            // Each Debug call also raises Unity's log callbacks, which is how these messages reach
            // ValriVexUIManager.
            switch (level)
            {
                case LogLevel.Verbose:
                case LogLevel.Info:
                    Debug.Log(message);
                    break;
                case LogLevel.Warning:
                    Debug.LogWarning(message);
                    break;
                case LogLevel.Error:
                    Debug.LogError(message);
                    break;
                default:
                    Debug.LogError("Incorrect Log Level");
                    Debug.LogError(message);
                    break;
            }
        }

        public static void LogError(LogChannel channel, string message)
        {
            Debug.LogError(message);
        }

        [Conditional("ENABLE_LOG")]
        public static void LogFormat(LogLevel level, LogChannel channel, string message, params object[] param)
        {
        }

        [Conditional("ENABLE_LOG")]
        public static void Log(LogLevel level, LogChannel channel, string message, params object[] param)
        {
        }

        [Conditional("ENABLE_LOG")]
        public static void Log(LogLevel level, LogChannel channel, object obj, string prefix = "")
        {
        }

        [Conditional("ENABLE_LOG")]
        public static void Log(LogLevel level, LogChannel channel, GameObject gameObject, string prefix = "")
        {
        }

        [Conditional("ENABLE_LOG")]
        public static void Log<T>(LogLevel level, LogChannel channel, IList<T> list, string prefix = "")
        {
        }

        [Conditional("ENABLE_LOG")]
        public static void Log<T1, T2>(LogLevel level, LogChannel channel, IDictionary<T1, T2> dict, string prefix = "")
        {
        }

        // Helper
        private static string GetColoredString(string str, LogChannel channel)
        {
            Color color;

            if (logChannelColor.TryGetValue(channel, out color))
            {
                string colorHtmlString = ColorUtility.ToHtmlStringRGB(color);
                str = "<color=#" + colorHtmlString + ">" + str + "</color>";
            }

            return str;
        }

        private static string GetStackTrace()
        {
            // Skipping 2 frames drops GetStackTrace and Log, so the trace starts at Log's caller.
            var stackTrace = new System.Diagnostics.StackTrace(2);
            return stackTrace.ToString();
        }

        // Delegate function

        private static void OnLogDataRemoved(int id)
        {
            // Forwards collection events only when the public event has subscribers.
            if (LogRemoved != null)
            {
                LogRemoved(id);
            }
        }

        private static void OnLogDataAdded(int id, LogLevel logLevel, string message)
        {
            if (LogAdded != null)
            {
                LogAdded(id, logLevel, message);
            }
        }
    }
}
