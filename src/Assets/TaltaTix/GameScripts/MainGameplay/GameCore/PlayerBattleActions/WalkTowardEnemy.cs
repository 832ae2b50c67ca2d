/*
 * Walks the player toward the opponent until within a share of the prepared attack's range, then
 * advances; DefendSafeRetreat also uses StopRangePercent.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class WalkTowardEnemy : PlayerBattleAction
    {
        /// <summary>
        /// Read from config once, when the class is first used.
        /// </summary>
        public readonly static FP StopRangePercent = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.PlayersGetInRangeFP;
        private FP stopDistance;

        public override bool ShouldPerformAction() => CurrentCard.ActionsConfig.WalkTowardEnemy;

        protected override void OnStart()
        {
            // Needs BattleController.AttackHitInfo and its AttackType set before start.
            AnimationState animationState = BattleController.AttackHitInfo.AttackType.AnimationState;
            stopDistance = PlayerController.AnimationController.GetAttackRange(animationState) * StopRangePercent;
            PlayAnimation(AnimationState.WalkForward, GetAnimStateParams());
        }

        protected override void OnUpdate(FP deltaTime)
        {
            if (IsInDistance(stopDistance)) {
                 NextAction();
            }
        }

        private AnimStateParams GetAnimStateParams()
        {
            // Perks add to the base speed, e.g. 0.2 extra gives a ratio of 1.2.
            FP speedRatio = FP.One + PlayerController.PerkController.EffectValues.ExtraForwardMovementSpeed;
            return new AnimStateParams() {
                SpeedRatio = speedRatio,
            };
        }
    }
}
