/*
 * Chosen when the attack has a recovery time. It counts that time down from OnStart and advances
 * in the update where it falls below zero; landing exactly on zero waits one more update.
 */
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class WaitForRecoveryDuration : PlayerBattleAction
    {
        private FP remainingTime;

        public override bool ShouldPerformAction() => AttackState.RecoveryDuration > FP.Zero;

        protected override void OnStart()
        {
            remainingTime = AttackState.RecoveryDuration;
        }

        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);

            remainingTime -= deltaTime;
            if (remainingTime < FP.Zero) {
                NextAction();
            }
        }
    }
}
