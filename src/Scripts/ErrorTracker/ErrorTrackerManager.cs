/*
 * Static hub that hooks Unity's threaded log callback once it is initialized, then forwards error,
 * exception and assert messages with a stack trace to each registered tracker backend. Initialize
 * builds the shared user context that every tracker receives, and the Set methods change that
 * context later. Those setters therefore need Initialize to have run first. Only a Raven-based
 * tracker is registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.ErrorTracker
{
    static internal class ErrorTrackerManager
    {
        static bool isInitialize = false;
        static List<ErrorTrackerBase> errorTrackers = new List<ErrorTrackerBase>();
        static string deviceInfo;
        static ErrorTrackerUser userData;

        public static void Initialize(ErrorTrackerSettings errorTrackerSettings)
        {
            // A second call returns early and ignores its settings, so Application events are not
            // subscribed twice and trackers are not added twice.
            if (isInitialize)
                return;

            isInitialize = true;

            Application.lowMemory += OnLowMemory;
            // The threaded callback fires on whichever thread logged, so tracker Log methods may
            // run off the main thread.
            Application.logMessageReceivedThreaded += OnLogMessageReceived;

            deviceInfo = "Device Model " + SystemInfo.deviceModel + System.Environment.NewLine +
                "Device Name " + SystemInfo.deviceName + System.Environment.NewLine +
                "Device Type " + SystemInfo.deviceType + System.Environment.NewLine +
                "Graphic Memory Size " + SystemInfo.graphicsMemorySize + System.Environment.NewLine +
                "Operating System " + SystemInfo.operatingSystemFamily + " " + SystemInfo.operatingSystem + System.Environment.NewLine +
                "System Memory Size " + SystemInfo.systemMemorySize + System.Environment.NewLine;
            userData = new ErrorTrackerUser();

            AddErrorTrackerServices(errorTrackerSettings);
        }

        /// <summary>
        /// userData is null until Initialize runs, so calling any setter earlier throws
        /// NullReferenceException.
        /// </summary>
        public static void SetUserID(string userId)
        {
            userData.SetUserID(userId);
        }

        public static void SetGameVersion(string version)
        {
            userData.SetGameVersion(version);
        }

        public static void SetExtraData(object extra)
        {
            userData.SetExtraData(extra);
        }

        public static void Log(string message, string stackTrace = "", LogType type = LogType.Exception)
        {
            if (string.IsNullOrEmpty(stackTrace))
                stackTrace = GetStackTrace();

            foreach (var errorTracker in errorTrackers)
            {
                errorTracker.Log(message, stackTrace, type);
            }
        }

        private static string GetStackTrace()
        {
            // Skipping two frames drops GetStackTrace and Log themselves, so the trace starts at
            // the code that called Log.
            var stackTrace = new System.Diagnostics.StackTrace(2, true);
            return stackTrace.ToString();
        }

        private static void AddErrorTrackerServices(ErrorTrackerSettings errorTrackerSettings)
        {
            AddErrorTracker(new RavenErrorTracker(), errorTrackerSettings, userData);
        }

        private static void AddErrorTracker(ErrorTrackerBase errorTracker, ErrorTrackerSettings errorTrackerSettings, ErrorTrackerUser userData)
        {
            errorTracker.Initialize(errorTrackerSettings, userData);
            errorTrackers.Add(errorTracker);
        }

        static void OnLogMessageReceived(string message, string stackTrace, LogType type)
        {
            // Warnings and plain logs are ignored; only these three error-like types reach the
            // trackers.
            switch (type)
            {
                case LogType.Error:
                case LogType.Exception:
                case LogType.Assert:
                    {
                        Log(message, stackTrace, type);
                        break;
                    }
            }
        }

        static void OnLowMemory()
        {
        }
    }
}
