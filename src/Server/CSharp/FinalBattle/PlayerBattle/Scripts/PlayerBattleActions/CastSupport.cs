/*
 * Casts a support card. It is always chosen and plays the support animation instead of applying
 * effects on start. Effects are applied once, at the SupportActivate event or when the action
 * advances, whichever comes first, guarded by the support state's success flag. The action ends on
 * AnimationEnd when there is no casting duration, and otherwise once elapsed time passes that
 * duration; ending stops casting effects.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class CastSupport : BaseEffectAction
    {
        public override bool ShouldPerformAction()
        {
            return true;
        }

        protected override void OnStart()
        {
            totalDuration = FP.Zero;

            PlayAnimation(CurrentCard.ActionsConfig.SupportType.AnimationState);
            // Whether a following card may be consumed during the cast follows the card's
            // CancelAllowed flag.
            BattleState.SetIsNextCardConsumptionAllowed(CurrentCard.ActionsConfig.CancelAllowed);
        }

        protected override ConfiguredCardEffect[] GetEffects()
        {
            return CurrentCard.ActionsConfig.PostActionEffects;
        }

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            switch (animationEvent.EventType)
            {
                case AnimationEventType.SupportActivate:
                    TryActivateEffects();
                    break;

                case AnimationEventType.AnimationEnd:
                    // With a positive casting duration the animation end is ignored and OnUpdate
                    // decides when to finish.
                    if (SupportState.EffectCastingDuration <= FP.Zero)
                    {
                        NextAction();
                    }
                    break;
            }
        }

        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);

            totalDuration += deltaTime;

            // The comparison is strict: with a duration of 2 and exactly 2 elapsed, the action
            // waits one more frame.
            if (SupportState.EffectCastingDuration > FP.Zero && totalDuration > SupportState.EffectCastingDuration)
            {
                NextAction();
            }
        }

        protected override void NextAction()
        {
            // Applying here means that leaving before SupportActivate still applies the effects,
            // once.
            TryActivateEffects();

            base.NextAction();
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            SupportState.StopCastingEffects();
        }

        private void TryActivateEffects()
        {
            if (!SupportState.IsSupportSucceed)
            {
                ApplyEffects();
                SupportState.OnSupportSuccess();
            }
        }

        private FP totalDuration;
    }
}
