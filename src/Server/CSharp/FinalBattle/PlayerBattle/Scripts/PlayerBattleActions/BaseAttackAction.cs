/*
 * Shared attack flow driven by animation events. HitStart opens a hit window carrying range,
 * direction, last-hit flag and attack type. Each OnUpdate inside the window lands at most one hit
 * when the target is in range and not dodging. HitEnd closes the window and reports a miss to the
 * defender if nothing landed. AnimationEnd advances to the next action, and StabKick is passed to
 * the other player's get-hit state. The battle state's hitting flag is set on start and cleared on
 * end, and subclasses supply the animation and can react to the last hit landing or ending.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Manager;
using TrueSync;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public abstract class BaseAttackAction : PlayerBattleAction
    {
        protected override void OnStart()
        {
            BattleState.SetIsHitting(true);
            hitDetecting = false;
            // guaranteedHit is per action: after the first landed hit, later hit windows in the
            // same action skip the range check.
            guaranteedHit = false;

            var animation = GetAttackAnimation();
            // None means nothing is played here, as with a counter attack that has no animation of
            // its own.
            if (animation != AnimationState.None)
            {
                PlayAnimation(animation);
            }
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            BattleState.SetIsHitting(false);
        }

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            switch (animationEvent.EventType)
            {
                case AnimationEventType.HitStart:
                    OnHitStart(animationEvent);
                    break;

                case AnimationEventType.HitEnd:
                    OnHitEnd(); // Attack hit box ended
                    break;

                case AnimationEventType.StabKick:
                    OnStabKick();
                    break;

                case AnimationEventType.AnimationEnd:
                    NextAction();
                    break;
            }
        }

        protected override void OnUpdate(FP deltaTime)
        {
            // didHit limits each window to one hit, even though this check runs every frame while
            // the window is open.
            if (hitDetecting && !didHit && IsInAttackRange() && !IsEnemyDodge())
            {
                OnHit();
            }
        }

        protected abstract AnimationState GetAttackAnimation();

        protected virtual void OnLastHitEnded()
        {
        }

        protected virtual void OnLastHitHit()
        {
        }

        /// <summary>
        /// Runs a whole hit window at once from a single event: it opens the window, overrides the
        /// event's last-hit flag with isLastHit, lands the hit without range or dodge checks and
        /// closes the window.
        /// </summary>
        protected void OnHit(AnimationEvent animationEvent, bool isLastHit)
        {
            OnHitStart(animationEvent);
            this.isLastHit = isLastHit;
            OnHit();
            OnHitEnd();
        }

        protected void OnHitEnd()
        {
            Debug.Assert(hitDetecting);

            hitDetecting = false;

            // The last window marks the battle state and calls the hook whether or not the hit
            // landed.
            if (isLastHit)
            {
                BattleState.SetIsLastHitDone(true);
                OnLastHitEnded();
            }

            if (!didHit)
            {
                // The defender is only told of a miss when no hit landed during this window.
                PlayerController.Other.PlayerBattleState.DefenseState.OnAttackMissed(BattleController.AttackHitInfo);
            }
        }

        private void OnHitStart(AnimationEvent animationEvent)
        {
            Debug.Assert(!hitDetecting);

            hitRange = animationEvent.Range;
            hitDirection = animationEvent.Direction;
            isLastHit = animationEvent.IsLastHit;
            hitAttackType = animationEvent.AttackType;
            hitDetecting = true;
            didHit = false;
            // Each opened window advances the shared hit index, so a multi-hit animation counts
            // one index per HitStart.
            BattleController.AttackHitInfo.IncreaseHitIndex();
        }

        private void OnHit()
        {
            Debug.Assert(hitDetecting);

            didHit = true;
            BattleController.Attack(hitDirection, isLastHit, hitAttackType);
            guaranteedHit = true;

            if (isLastHit)
            {
                OnLastHitHit();
            }
        }

        private void OnStabKick()
        {
            PlayerController.Other.PlayerBattleState.GetHitState.OnStabKick();
        }

        private bool IsInAttackRange()
        {
            var battleRange = MainGameplayManager.Instance.BattleRange;
            return guaranteedHit || battleRange.IsInAttackRange(hitRange, BattleRange.DefaultRange);
        }

        private bool IsEnemyDodge()
        {
            // A dodge only avoids the hit when the attacking card is marked Dodgeable.
            return PlayerController.Other.PlayerBattleState.DefenseState.IsDodgeActive && CurrentCard.ActionsConfig.Dodgeable;
        }

        private bool hitDetecting;
        private FP hitRange;
        private bool isLastHit;
        private HitDirection hitDirection;
        private bool didHit;
        private HitAttackType hitAttackType;
        private bool guaranteedHit;
    }
}
