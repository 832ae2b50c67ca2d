/*
 * Holds a knocked-down player for a configured time, then plays the knockdown-end animation and
 * advances when that finishes. Time is counted in milliseconds in the Loop state. Each
 * AnimationEnd steps Loop, Ending, Ended once, and reaching Ended ends the action.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    // =============================== WaitForKnockdownDuration ===============================

    /* Note: This should be chosen only "SingleBattleController.IsKnockdownPendingOrRunning" */
    public class WaitForKnockdownDuration : PlayerBattleAction
    {
        public enum KnockdownState
        {
            Loop,
            Ending,
            Ended,
        }

        /// <summary>
        /// Reset to Loop on every start.
        /// </summary>
        public KnockdownState CurrentKnockdownState;

        private FP elaspedDuration;
        private FP targetDuration;
        /// <summary>
        /// Used when the configured KnockdownDuration is zero or less.
        /// </summary>
        readonly FP defaultDuration = 1500; // Default 1.5 seconds of knockdown

        public override bool ShouldPerformAction() => GetHitState.IsKnockedDown;

        protected override void OnStart()
        {
            CurrentKnockdownState = KnockdownState.Loop;
            elaspedDuration = FP.Zero;
            targetDuration = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.KnockdownDuration;
            if (targetDuration <= FP.Zero) {
                targetDuration = defaultDuration;
            }
        }

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            base.OnAnimationEvent(animationEvent);

            if (animationEvent.EventType == AnimationEventType.AnimationEnd) {
                NextKnockdownState();
                // Only the step into Ended advances; an AnimationEnd that moves Loop to Ending
                // does not.
                if (CurrentKnockdownState == KnockdownState.Ended) {
                    NextAction();
                }
            }
        }

        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);
            if (CurrentKnockdownState == KnockdownState.Loop) {
                // deltaTime is in seconds, so 0.016 adds 16; with the 1500 default, the 94th
                // update reaches 1504 and ends the loop.
                elaspedDuration += deltaTime * 1000;
                if (elaspedDuration >= targetDuration) {
                    // The state moves to Ending before the end animation starts, so that
                    // animation's AnimationEnd takes it to Ended.
                    NextKnockdownState();

                    // Play next animation
                    PlayAnimation(AnimationState.GetHit, new AnimStateParams() {
                        Strength = HitStrength.KnockdownEnd,
                    });
                }
            }
        }

        private void NextKnockdownState()
        {
            switch (CurrentKnockdownState) {
                case KnockdownState.Loop:
                    CurrentKnockdownState = KnockdownState.Ending;
                    break;
                case KnockdownState.Ending:
                    CurrentKnockdownState = KnockdownState.Ended;
                    break;
                // Ended stays Ended.
                default:
                    break;
            }
        }
    }
}
