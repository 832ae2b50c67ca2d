namespace TaltaTix.Utilities
{
    /// <summary>
    /// TaltaTix logger name, aliased by battle code to avoid UnityEngine.Logger; logging itself goes through ValriVex.
    /// </summary>
    public static class Logger
    {
    }
}
