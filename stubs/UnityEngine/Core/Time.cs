// Stand-in for Unity's Time: headless, advanced by UnityEngine.Headless.Engine.Step one frame at a time.
namespace UnityEngine
{
    public static class Time
    {
        internal static float timeValue;
        internal static float unscaledTimeValue;
        internal static float deltaTimeValue;
        internal static float fixedTimeValue;
        internal static float levelLoadTime;
        internal static bool inFixedStep;
        internal static int frameCountValue;

        public static float time { get { return inFixedStep ? fixedTimeValue : timeValue; } }
        public static float unscaledTime { get { return unscaledTimeValue; } }
        /// <summary>
        /// Unlike Unity's wall-clock value, this is the stepped unscaled time, so it stays still
        /// within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTimeValue; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : deltaTimeValue; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return frameCountValue; } }
        public static float timeSinceLevelLoad { get { return timeValue - levelLoadTime; } }
    }
}
