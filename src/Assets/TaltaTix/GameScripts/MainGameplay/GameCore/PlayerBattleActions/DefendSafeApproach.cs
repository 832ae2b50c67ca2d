/*
 * Blocks while approaching. The base block stays up until the fighters are within a distance taken
 * from card Param1, or the defense succeeds, checked only while the opponent is not mid-hit.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    // =============================== Defend - SafeApproach ===============================

    public class DefendSafeApproach : DefendBlock
    {
        private FP stopDistance;
        /// <summary>
        /// False here; this class calls DeactivateDefense itself in OnUpdate.
        /// </summary>
        protected override bool IsAutoDeactivate => false;

        public override bool ShouldPerformAction() => CurrentCard.ActionsConfig.DefenseType == CardDefenseType.SafeApproach;

        protected override void OnStart()
        {
            base.OnStart();
            // Param1 counts block ranges, e.g. 2 gives twice BlockRange; the result never goes
            // below DefaultRange.
            stopDistance = CurrentCard.ActionsConfig.Param1.ToFP() * BattleRange.BlockRange;
            if (stopDistance < BattleRange.DefaultRange) {
                stopDistance = BattleRange.DefaultRange;
            }
        }

        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);
            if (!BattleState.PlayerBattleStateController.Other.IsHitting) {
                if (IsInDistance(stopDistance) || DefenseState.IsDefenseSuccess) {
                    DeactivateDefense();
                }
            }
        }
    }
}
