/*
 * String enum of battle outcomes sent to analytics, with mappings from the gameplay win state and
 * from a single round's result.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics.AnalyticsEnum
{
    // The outcome of a battle or a round as analytics reports it.
    public class BattleResult : TAStringEnum<BattleResult>
    {
        public static readonly BattleResult Win = new BattleResult("WIN");
        public static readonly BattleResult Lose = new BattleResult("LOSE");
        public static readonly BattleResult Draw = new BattleResult("DRAW");

        private BattleResult(string value) : base(value)
        {
        }

        public static BattleResult FromWinState(BattleWinState winState)
        {
            switch (winState)
            {
                case BattleWinState.Win:
                    return Win;
                case BattleWinState.Draw:
                    return Draw;
                // Any state other than Win or Draw is reported as a loss.
                default:
                    return Lose;
            }
        }

        public static BattleResult FromRoundResult(BattleRoundResult roundResult)
        {
            // Draw is checked first, so a round flagged both drawn and won is reported as a draw.
            if (roundResult.RoundDraw)
            {
                return Draw;
            }
            return roundResult.RoundWon ? Win : Lose;
        }
    }
}
