/*
 * Shared defense flow. On start it reads the card's defense duration, plays the defense animation
 * and waits, and subclasses call ActivateDefense to switch on damage reduction. While the block is
 * active with auto-deactivation and no counter attack, summed frame time is compared with the
 * duration, and the defense is dropped when the duration runs out. Hits reported through OnGetHit
 * or OnAttackMissed count toward the last hit. TryNextAction advances only when no get-hit
 * animation is playing and either the block is off or a counter attack has seen the last hit.
 * Animation ends and DefenseHit events are passed to the defense state.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public abstract class BaseDefendAction : PlayerBattleAction
    {
        protected bool LastHitDone { get; private set; }

        protected abstract bool ShouldPlayGetHitAnimation();

        public void OnGetHit(BattleHitInfo hitInfo)
        {
            // isGetHitPlaying is set before the success callbacks, so any TryNextAction they
            // trigger waits for the get-hit animation to finish.
            if (ShouldPlayGetHitAnimation())
            {
                PlayGetHitAnimation(hitInfo, true, false);

                isGetHitPlaying = true;
            }

            DefenseState.OnDefenseSuccess();
            OnDefenseSuccess(hitInfo);
            DefenseState.TryRepeatDefense();
        }

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            // The GetHit check comes first so that the end of the get-hit clip does not mark the
            // defense animation as ended.
            if (animationEvent.EventType == AnimationEventType.AnimationEnd && animationEvent.State == AnimationState.GetHit)
            {
                OnGetHitEnded();
            }
            else if (animationEvent.EventType == AnimationEventType.AnimationEnd)
            {
                DefenseState.SetDefenseAnimationEnded(true);
            }
            else if (animationEvent.EventType == AnimationEventType.DefenseHit)
            {
                DefenseState.OnCounterAttackEvent(animationEvent);
            }
        }

        public virtual void OnAttackMissed(BattleHitInfo hitInfo)
        {
            // Only the final hit of an attack counts here; earlier missed hits change nothing.
            if (hitInfo.IsLastHit)
            {
                OnLastHit();
            }
        }

        public virtual void OnDefenseSuccess(BattleHitInfo hitInfo)
        {
            if (hitInfo.IsLastHit)
            {
                OnLastHit();
            }
        }

        protected override void OnStart()
        {
            // The configured duration is divided by 1000, so 1500 becomes 1.5 and is compared
            // against summed deltaTime.
            defendingDuration = CurrentCard.DefenseParams.DefenseDuration / (FP.One * 1000);
            defendedTime = 0;
            isGetHitPlaying = false;
            LastHitDone = false;

            PlayDefenseAnimation();
        }

        protected virtual HitDirection GetDefenseDirection()
        {
            return HitDirection.None;
        }

        protected bool ValidateAnimationEvent(AnimationEventType expectedEvent)
        {
            var animationState = GetDefenseAnimation().AnimationState;
            var exists = PlayerController.AnimationController.IsEventExists(animationState, expectedEvent);
            Debug.Assert(exists, animationState + " Missing Animation event: " + expectedEvent);
            return exists;
        }

        protected virtual CardDefenseType GetDefenseAnimation()
        {
            return CurrentCard.ActionsConfig.DefenseType;
        }

        protected virtual FP GetAnimationSpeed()
        {
            return FP.One;
        }

        protected void ActivateDefense(FP damageReductionPercentage, bool autoDeactivate)
        {
            this.autoDeactivate = autoDeactivate;
            DefenseState.ActivateDefense(damageReductionPercentage);
        }

        protected override void OnUpdate(FP deltaTime)
        {
            // If a secondary state appears while the get-hit animation plays, the wait is dropped
            // and the defense animation restarts.
            if (isGetHitPlaying && BattleState.PlayerBattleStateController.SecondaryState != null)
            {
                isGetHitPlaying = false;
                PlayDefenseAnimation();
            }

            UpdateDefenseActivationState(deltaTime);
        }

        private void UpdateDefenseActivationState(FP deltaTime)
        {
            // The timer pauses, without resetting, whenever defense is not auto-deactivating, the
            // block is off or a counter attack is running.
            if (!autoDeactivate ||
                !DefenseState.IsBlockActive ||
                DefenseState.IsCounterAttacking)
            {
                return;
            }

            defendedTime += deltaTime;

            // For example, a duration of 1.5 with frames of 0.5 deactivates on the third frame the
            // timer runs.
            if (defendedTime >= defendingDuration)
            {
                DeactivateDefense();
            }
        }

        protected virtual void DeactivateDefense()
        {
            DefenseState.DeactivateDefense();
            TryNextAction();
        }

        protected override void OnEnd()
        {
            DefenseState.DeactivateDefense();
        }

        protected void OnLastHit()
        {
            // Guarded so that repeated last-hit reports advance the action at most once per run.
            if (!LastHitDone)
            {
                LastHitDone = true;
                TryNextAction();
            }
        }

        private void OnGetHitEnded()
        {
            Debug.Assert(isGetHitPlaying, "get hit should not end without start playing");
            isGetHitPlaying = false;
            TryNextAction();
        }

        private void TryNextAction()
        {
            Debug.Assert(DefenseState.CurrentAction == this, "action should not working while not active");

            // A counter attack ends the defense once the last hit is done, even while the block is
            // still active.
            var endCounterAttack = LastHitDone && DefenseState.IsCounterAttacking;

            if (!isGetHitPlaying)
            {
                if (!DefenseState.IsBlockActive || endCounterAttack)
                {
                    NextAction();
                }
            }
        }

        private void PlayDefenseAnimation()
        {
            var defenseType = GetDefenseAnimation();
            // A null defense type plays no animation, and direction and speed come from the
            // overridable hooks.
            if (defenseType != null)
            {
                var stateParams = new AnimStateParams
                {
                    SpeedRatio = GetAnimationSpeed(),
                    Direction = GetDefenseDirection()
                };
                PlayAnimation(defenseType.AnimationState, stateParams);
            }
        }

        private FP defendingDuration;
        private FP defendedTime;
        private bool isGetHitPlaying;
        private bool autoDeactivate;
    }
}
