// Stand-in for Unity's Application: headless. Folders and player settings come from UnityEngine.Headless.Engine
// (chosen by the start); Quit ends the player loop (Engine.Quitting); OpenURL logs the URL; the headless host never
// reports low memory.
using System;
using UnityEngine.Headless;

namespace UnityEngine
{
    /// <summary>
    /// Answers Application queries from UnityEngine.Headless.Engine and passes log messages and
    /// quitting to their subscribers. RaiseLog sets a per-thread flag while handlers run, so a
    /// message logged from inside a handler on the same thread is dropped instead of recursing. The
    /// finally block clears the flag even if a handler throws.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void LowMemoryCallback();
        public static event LogCallback logMessageReceivedThreaded;
        public static event LowMemoryCallback lowMemory
        {
            add
            {
            }
            remove
            {
            }
        }
        internal static event Action quitting;

        [ThreadStatic]
        private static bool raisingLog;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (raisingLog)
            {
                return;
            }
            raisingLog = true;
            try
            {
                logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            }
            finally
            {
                raisingLog = false;
            }
        }

        internal static void RaiseQuitting()
        {
            quitting?.Invoke();
        }

        public static string version { get { return Engine.Version; } }
        public static string persistentDataPath { get { return Engine.PersistentDataPath.Replace('\\', '/'); } }
        public static RuntimePlatform platform { get { return Engine.Platform; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return Engine.Language; } }
        public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.RequestQuit();
        }
    }
}
