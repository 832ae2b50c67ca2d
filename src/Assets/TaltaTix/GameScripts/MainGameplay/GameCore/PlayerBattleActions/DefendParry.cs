/*
 * Runs a parry defense timed around the animation's ParryMidpoint event. OnStart works out when
 * the parry window should open, OnUpdate opens it once that time passes, and ParryEnd or
 * AnimationEnd closes it and advances. The direction to parry comes from the attacker's HitStart
 * event, mapped through attackParryDirectionMap. A successful parry tells the opponent its attack
 * was deflected, pushing it off balance in a direction taken from the card or from
 * parryOffBalanceDirectionMap.
 */
using System.Collections.Generic;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    // =============================== Defend - Parry ===============================

    public class DefendParry : BaseDefendAction
    {
        /// <summary>
        /// Maps the attack direction to the parry direction. Middle and None are parried from the
        /// Right, so every result is one of the four keys of parryOffBalanceDirectionMap.
        /// </summary>
        private readonly Dictionary<HitDirection, HitDirection> attackParryDirectionMap = new Dictionary<HitDirection, HitDirection>() {
            { HitDirection.Right, HitDirection.Right },
            { HitDirection.Left, HitDirection.Left },
            { HitDirection.Up, HitDirection.Up },
            { HitDirection.Down, HitDirection.Down },
            { HitDirection.Middle, HitDirection.Right },
            { HitDirection.None, HitDirection.Right },
        };

        // If we parry a power attack from the right, we'll push the attacker off-balance to the right side...
        // ..., and vice versa. Pushing the player off-balance downwards makes no sense, so it is effectively pushes off-balance to the right.
        private readonly Dictionary<HitDirection, HitDirection> parryOffBalanceDirectionMap = new Dictionary<HitDirection, HitDirection>() {
            { HitDirection.Right, HitDirection.Right },
            { HitDirection.Left, HitDirection.Left },
            { HitDirection.Up, HitDirection.Up },
            { HitDirection.Down, HitDirection.Left },
        };
        private FP effectiveMiddleTime; // We are trying to align with "parry midpoint" event
        private FP effectiveStartTime; // When should we activate the parry (just before parry midpoint)
        /// <summary>
        /// Time since OnStart, summed from deltaTime and compared with effectiveStartTime.
        /// </summary>
        private FP currentTime;
        /// <summary>
        /// Set once the window opens. It keeps OnUpdate from opening it twice and lets
        /// DeactivateDefense act only on this action's parry.
        /// </summary>
        private bool parryActivated;
        private bool hasCounterAttack;

        public override bool ShouldPerformAction() => CurrentCard.ActionsConfig.DefenseCategory == CardDefenseCategory.Parry && !DefenseState.IsAbnormalDefense(CurrentCard.ActionsConfig.DefenseType);

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            base.OnAnimationEvent(animationEvent);
            switch (animationEvent.EventType) {
                case AnimationEventType.AnimationEnd:
                case AnimationEventType.ParryEnd:
                    // Either event closes the parry and moves on; DeactivateDefense does nothing
                    // once DefenseState no longer reports the parry active.
                    DeactivateDefense();
                    NextAction();
                    break;
                default:
                    break;
            }
        }

        public override void OnDefenseSuccess(BattleHitInfo hitInfo)
        {
            HitDirection offBalanceDirection = HitDirection.None;
            HitDirection playerParryDirection = PlayerController.AnimationController.CurrentStateParams.Direction;
            // A direction set on the card overrides the one derived from the current parry
            // animation.
            if (CurrentCard.ActionsConfig.OffBalanceDirection.HasValue) {
                offBalanceDirection = CurrentCard.ActionsConfig.OffBalanceDirection.Value;
            }
            else {
                offBalanceDirection = GetOffBalanceDirection(playerParryDirection);
            }
            BattleController.Other.OnAttackDeflected(offBalanceDirection);
            // The counter is flagged only when the animation has a DefenseHit event.
            DefenseState.SetCounterAttacking(hasCounterAttack);
            OnLastHit();
        }

        public HitDirection GetParryDirection(HitDirection attackDirection) => attackParryDirectionMap[attackDirection];

        public HitDirection GetOffBalanceDirection(HitDirection parryDirection) => parryOffBalanceDirectionMap[parryDirection];

        protected override bool ShouldPlayGetHitAnimation() => false;

        protected override void OnStart()
        {
            base.OnStart();
            AnimationState animationState = GetDefenseAnimation().AnimationState;
            effectiveMiddleTime = PlayerController.AnimationController.GetEventTime(animationState, AnimationEventType.ParryMidpoint);
            // DefenseDuration is in milliseconds: 400 gives 400 × 0.5 / 1000 = 0.2, so with the
            // midpoint at 0.8 the parry opens at 0.6. A midpoint earlier than that half width
            // makes the start negative, and the parry opens on the first update.
            FP parryHalfDuration = CurrentCard.DefenseParams.DefenseDuration * FP.Half / 1000;
            effectiveStartTime = effectiveMiddleTime - parryHalfDuration;
            hasCounterAttack = PlayerController.AnimationController.IsEventExists(animationState, AnimationEventType.DefenseHit);
            // Cleared on every start so timing and the activation flag never carry over from a
            // previous run.
            currentTime = FP.Zero;
            parryActivated = false;
        }

        protected override HitDirection GetDefenseDirection()
        {
            HitDirection attackDirection = base.GetDefenseDirection();
            AnimationState? attackAnimation = GetAttackAnimation();
            if (attackAnimation.HasValue) {
                // If the attacker's attack animation has a HitStart event, its direction replaces
                // the base direction.
                AnimationEvent hitStartEvent = PlayerController.Other.AnimationController.GetEvent(attackAnimation.Value, AnimationEventType.HitStart);
                if (hitStartEvent != null) {
                    attackDirection = hitStartEvent.Direction;
                }
            }

            return GetParryDirection(attackDirection);
        }

        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);
            currentTime += deltaTime;
            if (!parryActivated && currentTime >= effectiveStartTime) {
                parryActivated = true;
                ActivateDefense(FP.One, true);
            }
        }

        protected override void DeactivateDefense()
        {
            // Only deactivate parry if we have activated it (avoid deactivating the parry from last round)
            if (parryActivated && DefenseState.IsParryActive) {
                // When a counter animation exists but no counter started and the card sets no
                // CounterAttackType, the defense animation is marked ended here.
                if (hasCounterAttack && !DefenseState.IsCounterAttacking && CurrentCard.ActionsConfig.CounterAttackType == null) {
                    DefenseState.SetDefenseAnimationEnded(true);
                }
                DefenseState.DeactivateDefense();
            }
        }

        private AnimationState? GetAttackAnimation()
        {
            AnimationState? animationState = null;
            CardAttackType attackType = null;
            // Only an opponent that is attacking and has prepared hit info yields an animation;
            // otherwise the result is null and GetDefenseDirection keeps the base direction.
            if (PlayerController.Other.PlayerBattleState.IsAttacking && PlayerController.Other.BattleController.AttackHitInfo != null) {
                attackType = PlayerController.Other.BattleController.AttackHitInfo.AttackType;
            }
            if (attackType != null) {
                animationState = attackType.AnimationState;
            }
            return animationState;
        }
    }
}
