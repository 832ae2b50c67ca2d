// The game states a battle's rounds, its result and a clan's friendly match go to: aliases of the GameStateID numbers.
using TaltaTix.Hope.Enums;

namespace TaltaTix.Hope.Battle
{
    public static class GameStateList
    {
        public const int BattleRound = (int)GameStateID.BattleRound;
        public const int BattleRoundResult = (int)GameStateID.BattleRoundResult;
        public const int BattleResult = (int)GameStateID.BattleResult;
        public const int ClanMain = (int)GameStateID.MainMenu;
        public const int ClanFriendlyMatch = (int)GameStateID.BattleFriendlyMatchStart;
    }
}
