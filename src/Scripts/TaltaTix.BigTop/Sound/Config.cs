/*
 * Chooses what happens when a clip limit is reached: stop the oldest clip, stop the latest, or
 * don't play.
 */
namespace TaltaTix.Sound.Config
{
    public enum MaxClipMode
    {
        StopOldest,
        StopLatest,
        DontPlay
    }
}
