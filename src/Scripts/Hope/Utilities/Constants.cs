/*
 * Fixes the frame rates at 60 for the game and 30 for battle, so one battle frame spans two game
 * frames.
 */
namespace TaltaTix.Hope.Utilities
{
    internal static class Config
    {
        public const int GameFPS = 60;
        public const int BattleFPS = 30;
    }
}
