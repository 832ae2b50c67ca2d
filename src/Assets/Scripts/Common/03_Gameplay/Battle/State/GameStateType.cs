// The game states the battle flow enters, by their role: aliases of the GameStateID numbers.
using TaltaTix.Hope.Enums;

namespace TaltaTix.Hope.Battle
{
    public static class GameStateType
    {
        public const int Lobby = (int)GameStateID.BattleMatchmaking;
        public const int Battle = (int)GameStateID.BattleIntroduction;
        public const int Tutorial = (int)GameStateID.BattleTutorialStart;
        public const int Replay = (int)GameStateID.BattleReplayPreparation;
    }
}
