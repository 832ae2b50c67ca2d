/*
 * Fallback action that plays the player's reaction to being hit, including hits that end the
 * round. In battle it picks a non-interruptible hit, an off-balance stagger after a deflected
 * attack, or a normal hit. A hit that requires a kick holds the action until the opponent's stab
 * kick, which OnStabKick or AnimationEnd turns into a StabEnd animation.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Extension;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    // =============================== GetHit ===============================

    /* This should be the last action to execute before BattleActionsLayer go back to "idle" state */

    public class GetHit : PlayerBattleAction
    {
        /// <summary>
        /// Set when the hit needs a follow-up kick; while set, AnimationEnd does not advance.
        /// </summary>
        private bool waitingForKick;

        public override bool ShouldPerformAction() => true;

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            if (animationEvent.EventType == AnimationEventType.AnimationEnd) {
                bool isOtherStabbing = PlayerController.Other.PlayerBattleState.AttackState.IsAttackHasKick();
                // The opponent's attack state no longer reports a kick, so the stab end plays now
                // rather than waiting for OnStabKick.
                if (waitingForKick && !isOtherStabbing) {
                    OnStabKick();
                }
                else if (!waitingForKick) {
                    NextAction();
                }
            }
        }

        public void OnStabKick()
        {
            // Guarded so StabEnd plays once; the following AnimationEnd then advances.
            if (waitingForKick) {
                waitingForKick = false;
                PlayGetHitAnimation(HitStrength.StabEnd, IsKillingBlow());
            }
        }

        protected override void OnStart()
        {
            if (GetHitState.RequireKick) {
                waitingForKick = true;
            }
            if (GetHitState.IsRoundEnding) {
                RoundEndingGetHit();
            }
            else {
                InBattleGetHit();
            }
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            waitingForKick = false;
        }

        private void InBattleGetHit()
        {
            if (GetHitState.NonInterruptibleGetHit != null) { // Only when players use Instant Kill cards
                PlayGetHitAnimation(GetHitState.NonInterruptibleGetHit.Strength, false);
            }
            else if (GetHitState.IsAttackDeflected) {
                AnimationState animationState = AnimationState.OffBalance;
                AnimStateParams param = new AnimStateParams() {
                    Direction = GetHitState.OffBalanceDirection
                };
                PlayAnimation(animationState, param);
            }
            else {
                PlayGetHitAnimation(GetHitState.HitInfo, GetHitState.IsDefenseBreaking, GetHitState.IsDefenseBreaking);
            }

            // A stun advances right away instead of waiting for the animation to end.
            if (GetHitState.IsGetHitStun) {
                NextAction();
            }
        }

        private void RoundEndingGetHit()
        {
            BattleTransactionSource source = PlayerController.BattleController.KillingSource;

            // Overtime and status-effect deaths play a knockdown, killing only if the battle is
            // ending. Battle deaths replay the stored hit if there is one, and other sources play
            // nothing here.
            if (source == BattleTransactionSource.Overtime || source == BattleTransactionSource.StatusEffect) {
                PlayAnimation(AnimationState.GetHit, new AnimStateParams() {
                    Strength = HitStrength.Knockdown,
                    IsKillingBlow = IsBattleEnding(),
                });
            }
            else if (source == BattleTransactionSource.Battle) {
                if (GetHitState.HitInfo != null) { // For example when player should be killed by a power attack
                    PlayGetHitAnimation(GetHitState.HitInfo, GetHitState.IsDefenseBreaking, GetHitState.IsDefenseBreaking);
                }
            }
        }
    }
}
