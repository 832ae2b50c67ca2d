/*
 * Chosen while the get-hit stun is on; it starts nothing, polls the flag each update and advances
 * once other code clears it.
 */
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    // =============================== WaitForStunEffectEnd ===============================

    /* Player get stun from non-interruptive get hit */

    public class WaitForStunEffectEnd : PlayerBattleAction
    {
        public override bool ShouldPerformAction() => GetHitState.IsGetHitStun;

        protected override void OnStart()
        {
        }

        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);
            if (!GetHitState.IsGetHitStun) {
                NextAction();
            }
        }
    }
}
