/*
 * Handles the shank grab attack, chosen only when the card's attack type is Shank. The attack
 * start is not reported on start. The grab is decided at the animation's GrabPoint event, where
 * range, dodge and parry are checked. A successful grab reports the attack start and tells the
 * other battle controller it was grabbed. A miss plays the miss animation named in the card's
 * Param1, and if that animation is None the hit window is closed and the action advances at once.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;
using TaltaTix.Utilities;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class AttackShank : Attack
    {
        /// <summary>
        /// Reporting waits for OnGrabbed, so a missed grab never reports an attack start.
        /// </summary>
        protected override bool AutoReportAttackStarted
        {
            get { return false; }
        }

        public override bool ShouldPerformAction()
        {
            return CurrentCard.ActionsConfig.AttackType == CardAttackType.Shank;
        }

        protected override AnimationState GetAttackAnimation()
        {
            return CardAttackType.Shank.AnimationState;
        }

        protected override void OnStart()
        {
            base.OnStart();

            grabbed = false;

            var animationState = GetAttackAnimation();
            // The grab distance is the attack range of the shank animation itself, read once per
            // start.
            grabDistance = PlayerController.AnimationController.GetAttackRange(animationState);
            // Param1 holds the name of a CardAttackType whose animation plays when the grab
            // misses.
            shankMiss = TAStringEnum<CardAttackType>.FromString(CurrentCard.ActionsConfig.Param1);
            Debug.Assert(
                PlayerController.AnimationController.IsEventExists(animationState, AnimationEventType.GrabPoint),
                "Shank missing GrabPoint event");
            Debug.Assert(shankMiss != null, "Shank missing ShankMiss animation (Param1): " + CurrentCard.ActionsConfig.Param1);
        }

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            base.OnAnimationEvent(animationEvent);

            if (animationEvent.EventType == AnimationEventType.GrabPoint)
            {
                // One grab point per run is expected; grabbed is cleared again in OnStart.
                Debug.Assert(!grabbed);

                if (CanGrab())
                {
                    OnGrabbed();
                }
                else
                {
                    OnGrabMissed();
                }
            }
        }

        private bool CanGrab()
        {
            bool enemyInRange = IsInDistance(grabDistance);

            var otherState = PlayerController.Other.PlayerBattleState;

            bool enemyDuringDefense = otherState.DefenseState.IsRunning;
            // Dodge and parry only count while the defense state is running. For example, a parry
            // flag set outside a running defense does not stop an in-range grab.
            bool enemyDuringDodge = enemyDuringDefense && otherState.DefenseState.IsDodgeActive;
            bool enemyDuringParry = enemyDuringDefense && otherState.DefenseState.IsParryActive;

            return enemyInRange && !enemyDuringDodge && !enemyDuringParry;
        }

        private void OnGrabbed()
        {
            grabbed = true;

            AttackState.OnAttackStarted();
            BattleController.Other.OnGrabbed(BattleController.AttackHitInfo.GetHitType);
        }

        private void OnGrabMissed()
        {
            PlayAnimation(shankMiss.AnimationState);

            // No miss animation plays in this case, so the hit window is closed and the next
            // action started here instead of on an animation end.
            if (shankMiss.AnimationState == AnimationState.None)
            {
                OnHitEnd();
                NextAction();
            }
        }

        private bool grabbed;
        private FP grabDistance;
        private CardAttackType shankMiss;
    }
}
