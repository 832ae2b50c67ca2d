/*
 * Block defense for Block-category cards that are not abnormal. Damage reduction turns on at the
 * animation's BlockStart event, or at once if the animation has none, and it also lets the next
 * card be consumed. A successful defense deflects the attacker off balance and starts a counter
 * when the card has a counter type; otherwise it uses the base last-hit handling. The block is
 * also dropped early when a primary-state card is queued next and no counter is running.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class DefendBlock : BaseDefendAction
    {
        private const HitDirection defaultOffBalance = HitDirection.Down;

        protected virtual bool IsAutoDeactivate
        {
            get { return true; }
        }

        public override bool ShouldPerformAction()
        {
            return
                CurrentCard.ActionsConfig.DefenseCategory == CardDefenseCategory.Block &&
                !DefenseState.IsAbnormalDefense(CurrentCard.ActionsConfig.DefenseType);
        }

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            base.OnAnimationEvent(animationEvent);

            // didActivated stops a second BlockStart from applying the block again.
            if (animationEvent.EventType == AnimationEventType.BlockStart && !didActivated)
            {
                ActivateBlock();
            }
        }

        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);

            var card = PlayerController.PlayerBattleState.NextCard;
            var battleCardDisabled = card != null && PlayerController.PlayerBattleState.IsPrimaryStateCard(card);

            if (!DefenseState.IsCounterAttacking && DefenseState.IsBlockActive &&
                card != null && battleCardDisabled)
            {
                DeactivateDefense();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            didActivated = false;
            hasCounterAttack = (CurrentCard.ActionsConfig.CounterAttackType != null);

            // ValidateAnimationEvent asserts, but a missing event is still handled by activating
            // at once.
            if (!ValidateAnimationEvent(AnimationEventType.BlockStart))
            {
                ActivateBlock();
            }
        }

        public override void OnDefenseSuccess(BattleHitInfo hitInfo)
        {
            DefenseState.SetCounterAttacking(hasCounterAttack);

            // The counter path ends the defense at once and treats any blocked hit as the last
            // one, even an earlier hit of a combo.
            if (hasCounterAttack)
            {
                var offBalanceDirection = GetOffBalanceDirection();
                BattleController.Other.OnAttackDeflected(offBalanceDirection);
                OnLastHit();
            }
            else
            {
                base.OnDefenseSuccess(hitInfo);
            }

        }

        protected override void OnEnd()
        {
            base.OnEnd();
            DefenseState.SetDefenseAnimationEnded(true);
        }

        protected override bool ShouldPlayGetHitAnimation()
        {
            return true;
        }

        private void ActivateBlock()
        {
            ActivateDefense(CurrentCard.DefenseParams.DamageReduction, IsAutoDeactivate);
            didActivated = true;

            BattleState.SetIsNextCardConsumptionAllowed(true);
        }

        private HitDirection GetOffBalanceDirection()
        {
            // Falls back to Down when the card leaves the direction unset.
            return CurrentCard.ActionsConfig.OffBalanceDirection ?? defaultOffBalance;
        }

        private bool didActivated;
        private bool hasCounterAttack;
    }
}
