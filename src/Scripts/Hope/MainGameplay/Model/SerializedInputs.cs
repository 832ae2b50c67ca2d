/*
 * Assigns distinct byte keys, 1 to 6, to synced input entries: card use, mecanim sync state, start
 * and duration, round start and window update.
 */
namespace TaltaTix.Hope.MainGameplay.Model
{
    internal static class SyncedInputKey
    {
        public const byte KeyUseCardID = 1;
        public const byte MecanimSyncState = 2;
        public const byte MecanimSyncStart = 3;
        public const byte MecanimSyncDuration = 4;
        public const byte KeyStartRound = 5;
        public const byte SyncWindowUpdate = 6;
    }
}
