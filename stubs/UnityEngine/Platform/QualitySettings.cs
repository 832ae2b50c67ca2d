// Stand-in for Unity's QualitySettings and ColorSpace: headless, keeps the chosen quality level.
namespace UnityEngine
{
    public enum ColorSpace
    {
        Uninitialized = -1,
        Gamma = 0,
        Linear = 1
    }

    public static class QualitySettings
    {
        public static ColorSpace activeColorSpace
        {
            get { return ColorSpace.Gamma; }
        }

        private static int level;

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }
}
