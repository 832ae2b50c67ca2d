// A round's result as upload_replay sends it (round_result): the values of BattleWinState.
namespace TaltaTix.Hope.Battle
{
    public static class BattleResultValues
    {
        public const BattleWinState Lose = BattleWinState.Lose;
        public const BattleWinState Win = BattleWinState.Win;
        public const BattleWinState Draw = BattleWinState.Draw;
    }
}
