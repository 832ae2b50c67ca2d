// Stand-in for Unity's GUIUtility: the system copy buffer is kept in memory (headless, no clipboard).
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }
}
