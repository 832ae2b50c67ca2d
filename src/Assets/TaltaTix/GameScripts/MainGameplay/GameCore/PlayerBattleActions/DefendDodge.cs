/*
 * Runs a dodge defense. The dodge window opens and closes on the defense animation's DodgeStart
 * and DodgeEnd events. A missed attack marks the defense successful and may start a counter, and
 * each update decides when to advance. DefenseState holds the dodge flag, the success and counter
 * flags and the animation-ended flag that OnUpdate reads.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    // =============================== Defend - Dodge ===============================

    public class DefendDodge : BaseDefendAction
    {
        /// <summary>
        /// True when the defense animation has a DefenseHit event; set in OnStart and read by
        /// OnAttackMissed and OnDodgeEnd.
        /// </summary>
        private bool hasCounterAttack;
        public override bool ShouldPerformAction() => CurrentCard.ActionsConfig.DefenseCategory == CardDefenseCategory.Dodge && !DefenseState.IsAbnormalDefense(CurrentCard.ActionsConfig.DefenseType);

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            base.OnAnimationEvent(animationEvent);
            switch (animationEvent.EventType) {
                case AnimationEventType.DodgeStart:
                    DefenseState.SetDodgeActive(true);
                    break;
                case AnimationEventType.DodgeEnd:
                    DefenseState.SetDodgeActive(false);
                    OnDodgeEnd();
                    break;
                case AnimationEventType.AnimationEnd:
                    DefenseState.SetDefenseAnimationEnded(true);
                    break;
            }
        }

        public override void OnAttackMissed(BattleHitInfo hitInfo)
        {
            DefenseState.OnDefenseSuccess();
            // Success and the counter flag are set before the base call and the repeat attempt, so
            // both run with them already set.
            DefenseState.SetCounterAttacking(hasCounterAttack);
            base.OnAttackMissed(hitInfo);
            DefenseState.TryRepeatDefense();
        }

        protected override bool ShouldPlayGetHitAnimation() => false;

        protected override void OnStart()
        {
            base.OnStart();
            hasCounterAttack = PlayerController.AnimationController.IsEventExists(GetDefenseAnimation().AnimationState, AnimationEventType.DefenseHit);
            // When ValidateAnimationEvent reports no DodgeStart event, the dodge is made active
            // right away.
            if (!ValidateAnimationEvent(AnimationEventType.DodgeStart)) {
                DefenseState.SetDodgeActive(true);
            }

            ValidateAnimationEvent(AnimationEventType.DodgeEnd);
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            // Closes the dodge window even if the action ends before a DodgeEnd event arrived.
            DefenseState.SetDodgeActive(false);
        }

        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);
            bool allowNextBeforeEnd = DefenseState.IsCounterAttacking && CurrentCard.ActionsConfig.CounterAttackType == null; // If attacks before final stab, dont wait for animation end
            // Advance once the animation has ended and the opponent is not hitting or the defense
            // succeeded, or at once when countering without a configured CounterAttackType.
            bool shouldMoveToNextAction = (DefenseState.IsDefenseAnimationEnded && (!PlayerController.PlayerBattleState.Other.IsHitting || DefenseState.IsDefenseSuccess)) || allowNextBeforeEnd;
            if (shouldMoveToNextAction) {
                NextAction();
            }
        }

        private void OnDodgeEnd()
        {
            // The dodge finished with a counter animation but no counter started, so cut to Idle
            // and mark the animation ended for OnUpdate to advance.
            if (hasCounterAttack && !DefenseState.IsCounterAttacking && CurrentCard.ActionsConfig.CounterAttackType == null) {
                PlayAnimation(AnimationState.Idle);
                DefenseState.SetDefenseAnimationEnded(true);
            }
        }
    }
}
