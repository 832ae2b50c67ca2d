/*
 * Performs the counter after a successful block. It runs only while the defense state is counter
 * attacking and either the defense animation is still playing or the card names its own counter
 * animation. With a counter animation, that animation plays and its DefenseHit or HitStart event
 * strikes. Without one, a counter already triggered by the defense animation strikes at once from
 * the stored event. Each strike prepares hit info, runs a full hit as the last hit and advances.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class CounterAttack : BaseAttackAction
    {
        public override bool ShouldPerformAction()
        {
            // For example, when counter attacking with the defense animation already ended and no
            // counter animation, this is false, since no event is left to strike from.
            return DefenseState.IsCounterAttacking && (!DefenseState.IsDefenseAnimationEnded || CurrentCard.ActionsConfig.CounterAttackType != null);
        }

        protected override void OnStart()
        {
            base.OnStart();

            BattleState.SetIsNextCardSelectionAllowed(false);

            if (CurrentCard.ActionsConfig.CounterAttackType != null)
            {
                Debug.AssertFormat(
                    HasCounterAttackEvent(GetAttackAnimation()),
                    "Counter attack animation don't contain attack event: {0}", CurrentCard.ActionsConfig.CounterAttackType.AnimationState);

                // The defense animation is marked as not ended while the dedicated counter
                // animation plays.
                DefenseState.SetDefenseAnimationEnded(false);
            }
            else
            {
                // Defense animation has a counter attack event
                if (DefenseState.IsCounterAttackTriggered)
                {
                    Debug.Assert(DefenseState.CounterAttackEvent != null, "Counter attack event without event information");
                    Attack(DefenseState.CounterAttackEvent);
                }
            }
        }

        private bool HasCounterAttackEvent(AnimationState animation)
        {
            return PlayerController.AnimationController.IsEventExists(animation, AnimationEventType.DefenseHit) ||
                   PlayerController.AnimationController.IsEventExists(animation, AnimationEventType.HitStart);
        }

        protected override AnimationState GetAttackAnimation()
        {
            var animation = AnimationState.None;
            if (CurrentCard.ActionsConfig.CounterAttackType != null)
            {
                animation = CurrentCard.ActionsConfig.CounterAttackType.AnimationState;
            }
            return animation;
        }

        /// <summary>
        /// The base handling is not called, so HitStart strikes at once here instead of opening a
        /// hit window, and HitEnd and StabKick are ignored.
        /// </summary>
        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            switch (animationEvent.EventType)
            {
                case AnimationEventType.DefenseHit:
                case AnimationEventType.HitStart:
                    Attack(animationEvent);
                    break;

                case AnimationEventType.AnimationEnd:
                    NextAction();
                    break;
            }
        }

        private void Attack(AnimationEvent animationEvent)
        {
            // defense event occurs only when counter attacking
            Debug.Assert(DefenseState.IsCounterAttacking, "Counter attack event not expected");

            BattleController.PrepareAttackHitInfo(false);
            OnHit(animationEvent, true);
            // Advances right after the strike without waiting for AnimationEnd.
            NextAction();
        }
    }
}
