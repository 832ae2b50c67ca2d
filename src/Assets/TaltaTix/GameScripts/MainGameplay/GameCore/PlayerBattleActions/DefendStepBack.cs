/*
 * Runs a step-back defense. The animation is sped up or slowed to last the card's
 * TimeToCompleteAction, and a missed attack counts as a successful defense that may repeat.
 * AnimationEnd advances unless a subclass turns NextActionOnAnimationEnd off.
 */
using TaltaTix.Hope.MainGameplay.PlayerBattleStates;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Battle;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    // =============================== Defend - StepBack ===============================

    public class DefendStepBack : BaseDefendAction
    {
        protected virtual bool NextActionOnAnimationEnd => true;
        public override bool ShouldPerformAction() => CurrentCard.ActionsConfig.DefenseCategory == CardDefenseCategory.StepBack && !DefenseState.IsAbnormalDefense(CurrentCard.ActionsConfig.DefenseType);

        protected override bool ShouldPlayGetHitAnimation() => false;

        protected override void OnStart()
        {
            base.OnStart();
            // The card's CancelAllowed decides whether another card may be consumed during the
            // step back.
            BattleState.SetIsNextCardConsumptionAllowed(CurrentCard.ActionsConfig.CancelAllowed);
        }

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            base.OnAnimationEvent(animationEvent);
            if (NextActionOnAnimationEnd && animationEvent.EventType == AnimationEventType.AnimationEnd) {
                NextAction();
            }
        }

        public override void OnAttackMissed(BattleHitInfo hitInfo)
        {
            DefenseState.OnDefenseSuccess();
            base.OnAttackMissed(hitInfo);
            DefenseState.TryRepeatDefense();
        }

        protected override FP GetAnimationSpeed()
        {
            AnimationState animationState = GetDefenseAnimation().AnimationState;
            FP animationDuration = PlayerController.AnimationController.GetAnimationLength(animationState);
            FP stepbackDuration = CurrentCard.DefenseParams.TimeToCompleteAction / 1000;
            UnityEngine.Debug.Assert(animationDuration > FP.Zero, "Invalid zero duration step back animation");
            if (stepbackDuration <= 0) {
                stepbackDuration = animationDuration;
            }
            // Speed is length over wanted time: a 1.2 s animation with TimeToCompleteAction 600
            // gives 1.2 / 0.6 = 2, and a value of 0 or less gives speed 1.
            FP stepBackSpeed = animationDuration / stepbackDuration;
            return stepBackSpeed;
        }
    }
}
