/*
 * Holds plain battle data types: enums for outcome, end reason, battle type, buff set and replay
 * state, plus a struct that gathers statistics for one round. None of these types contain logic.
 */
using System.Collections.Generic;

namespace TaltaTix.Hope.Battle
{
    /// <summary>
    /// Explicit values keep Lose at 0, Win at 1 and Draw at 2 even if the members are reordered.
    /// </summary>
    public enum BattleWinState
    {
        Lose = 0,
        Win = 1,
        Draw = 2
    }

    public enum BattleEndReason
    {
        None,
        Ok,
        OpponentDisconnected,
        PlayerDisconnected
    }

    public enum BattleType
    {
        None,
        PVP,
        Replay,
        Singleplayer,
        FriendlyPVP,
        TournamentPVP
    }

    public enum BuffSetType
    {
        Everything,
        WeaponBuff,
        ArmorBuff
    }

    public enum ReplayState
    {
        Recording,
        Replaying,
        Disabled
    }

    public struct BattleRoundResult
    {
        public bool RoundWon;
        public bool RoundDraw;
        public int DamageHighest;
        public int DamageDone;
        public bool FlawlessVictory;
        public bool CloseCall;
        public int DamageAvoided;
        public int RemainingHP;
        public int RemainingStamina;
        public string FinalHitCardId;
        /// <summary>
        /// Dictionary is a reference type, so copying this struct shares one dictionary between the
        /// copies, and a default-constructed value holds null here.
        /// </summary>
        public Dictionary<string, int> UsedCards;
        public float RoundTime;
        public int LongestConsecutiveHit;
        public int SuccessDodge;
        public int SuccessParry;
    }
}
