/*
 * Enumerates the battle state machine's states, with None at zero as the default, and the reasons
 * a state can fail.
 */
namespace TaltaTix.Hope.Battle
{
    public enum StateType
    {
        None,
        Matchmaking,
        Introduction,
        BattleRound,
        BattleRoundResult,
        BattleResult,
        BattleReconnect,
        ReplayPreparation,
        BattleReplay,
        Singleplayer,
        FriendlyBattle
    }

    public enum FailReason
    {
        MatchmakingTimeout,
        MatchmakingError,
        FriendlyMatchCancelled
    }
}
