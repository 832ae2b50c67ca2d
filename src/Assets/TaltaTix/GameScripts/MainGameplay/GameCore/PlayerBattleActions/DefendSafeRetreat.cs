/*
 * A step-back defense that may strike first. If the opponent is within Param1 block ranges at
 * start, the player walks forward toward the defense animation's attack range and plays it, lands
 * a hit on its DefenseHit event if still in range, then retreats. Otherwise it plays only a
 * retreat animation named by Param2. A small State machine drives the steps, advanced by
 * NextSafeRetreatState from OnStart, from OnUpdate's distance check and from the hit event.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    // =============================== Defend - SafeRetreat ===============================

    public class DefendSafeRetreat : DefendStepBack
    {
        private bool shouldHit;
        private AnimationState safeRetreatAnimation;
        private FP forwardStopDistance;
        private FP hitImpactDistance;
        /// <summary>
        /// Goes Initial, Forward, Hitting, Retreat when striking, or from Initial straight to
        /// Retreat otherwise.
        /// </summary>
        private State currentState;

        /// <summary>
        /// AnimationEnd ends the whole action, as in the base class.
        /// </summary>
        protected override bool NextActionOnAnimationEnd => true;

        public override bool ShouldPerformAction() => CurrentCard.ActionsConfig.DefenseType == CardDefenseType.SafeRetreat;

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            base.OnAnimationEvent(animationEvent);
            if(animationEvent.EventType == AnimationEventType.DefenseHit) {
                OnHit(animationEvent);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            FP triggerHitDistance = CurrentCard.ActionsConfig.Param1.ToFP() * BattleRange.BlockRange;
            shouldHit = IsInDistance(triggerHitDistance);

            if (shouldHit) {
                safeRetreatAnimation = CurrentCard.ActionsConfig.DefenseType.AnimationState;
                hitImpactDistance = PlayerController.AnimationController.GetAttackRange(safeRetreatAnimation);
                // Walking stops at StopRangePercent of the attack range, e.g. 2 × 0.8 = 1.6.
                forwardStopDistance = hitImpactDistance * WalkTowardEnemy.StopRangePercent;
            }
            else {
                safeRetreatAnimation = GetNonHitAnimation();
            }

            currentState = State.Initial;
            // The Initial case picks Forward or Retreat from shouldHit.
            NextSafeRetreatState(); // Start first state
        }

        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);
            if (currentState == State.Forward) {
                CheckForwardDistance();
            }
        }

        /// <summary>
        /// Plays at normal speed instead of DefendStepBack's rescaling to TimeToCompleteAction.
        /// </summary>
        protected override FP GetAnimationSpeed() => FP.One;

        private void NextSafeRetreatState()
        {
            switch (currentState) {
                case State.Initial:
                    if (shouldHit) {
                        WalkForward();
                    }
                    else {
                        Retreat();
                    }
                    break;
                case State.Forward:
                    UnityEngine.Debug.Assert(shouldHit);
                    HitAndRetreat();
                    break;
                case State.Hitting:
                    // Only the state changes; the strike animation already playing is left to
                    // finish.
                    SetState(State.Retreat);
                    break;
                case State.Retreat:
                    NextAction();
                    break;
            }
        }

        private void WalkForward()
        {
            SetState(State.Forward);
            PlayAnimation(AnimationState.WalkForward);
        }

        private void HitAndRetreat()
        {
            SetState(State.Hitting);
            PlayAnimation(safeRetreatAnimation);
        }

        private void Retreat()
        {
            SetState(State.Retreat);
            PlayAnimation(safeRetreatAnimation);
        }

        private void CheckForwardDistance()
        {
            if (IsInDistance(forwardStopDistance)) {
                NextSafeRetreatState(); // Go to next state
            }
        }

        private void SetState(State state) => currentState = state;

        private AnimationState GetNonHitAnimation()
        {
            AnimationState nonHitAnimation = AnimationState.CreateDistance;
            // Param2 names a CardDefenseType whose animation is used; if FromString returns null,
            // CreateDistance is kept.
            CardDefenseType secondCardType = TAStringEnum<CardDefenseType>.FromString(CurrentCard.ActionsConfig.Param2);
            UnityEngine.Debug.Assert(secondCardType != null && secondCardType.AnimationState != AnimationState.None, "Missing SafeRetreat non-hit animation");
            if (secondCardType != null) {
                nonHitAnimation = secondCardType.AnimationState;
            }
            return nonHitAnimation;
        }

        private void OnHit(AnimationEvent animationEvent)
        {
            UnityEngine.Debug.Assert(shouldHit && currentState == State.Hitting, "hit event happen when not expected");
            // Debug.Assert only reports in builds with assertions enabled; this check also drops
            // the event in other builds.
            if (!shouldHit || currentState != State.Hitting) {
                return;
            }

            // The strike only deals damage if the opponent is still within the animation's attack
            // range; the state advances either way.
            if (IsInDistance(hitImpactDistance)) {
                // Assume we are against the same type of enemy
                BattleController.PrepareAttackHitInfo(true);
                BattleController.Attack(animationEvent.Direction, true, animationEvent.AttackType);
            }
            NextSafeRetreatState();
        }

        private enum State
        {
            Initial,
            Forward,
            Hitting,
            Retreat,
        }
    }
}
