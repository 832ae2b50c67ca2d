/*
 * Scores for the player each time the opponent raises GotHit with any block result other than
 * fully blocked. It subscribes at Init and unsubscribes at cleanup.
 */
using TaltaTix.Hope.Battle;
namespace TaltaTix.Hope.MainGameplay.Tournament.ScoringHandlers
{
    public class AttackHitHandler : BaseScoringHandler
    {
        public AttackHitHandler()
        {
            
        }

        protected override void OnInitialized()
        {
            Player.Other.PlayerBattleState.GotHit += OnOtherGotHit;
        }

        protected override void OnCleaningUp()
        {
            Player.Other.PlayerBattleState.GotHit -= OnOtherGotHit;
        }

        private void OnOtherGotHit(BattleHitInfo hitInfo)
        {
            // Partial or other block outcomes still count; only Blocked is excluded.
            if (hitInfo.BlockResult != BattleHitInfo.BlockResultType.Blocked)
            {
                RewardScore();
            }
        }
    }
}
