/*
 * Runs a standard card attack. It is only chosen for attack types that AttackState does not flag
 * as abnormal, plays the configured animation and reports the attack start and the last-hit end to
 * the attack state. The base class detects hits. OnLastHitHit only sets a flag, and the next
 * OnUpdate during the Hitting phase forwards it. During the Ending phase it checks, once per
 * action, whether a kick follow-up should be dropped so the action can advance early.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.PlayerBattleStates;
using TrueSync;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class Attack : BaseAttackAction
    {
        public override bool ShouldPerformAction()
        {
            return !AttackState.IsAbnormalAttack(CurrentCard.ActionsConfig.AttackType);
        }

        protected override AnimationState GetAttackAnimation()
        {
            Debug.Assert(CurrentCard.ActionsConfig.AttackType != null, "Missing attack type configuration");

            return CurrentCard.ActionsConfig.AttackType.AnimationState;
        }

        /// <summary>
        /// Subclasses that report the start themselves at another moment return false, so OnStart
        /// skips the report.
        /// </summary>
        protected virtual bool AutoReportAttackStarted
        {
            get { return true; }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Both flags last for one run of the action, so they are cleared on every start before
            // the update logic reads them.
            isLastHitHit = false;
            isKickCancelHandled = false;

            if (AutoReportAttackStarted)
            {
                AttackState.OnAttackStarted();
            }
        }

        protected override void OnLastHitHit()
        {
            isLastHitHit = true;
        }

        protected override void OnLastHitEnded()
        {
            // Both the base OnHitEnd and OnUpdate can reach this hook, so AttackState is only told
            // while its phase is still Hitting.
            if (AttackState.CurrentPhase == PlayerStateAttack.AttackPhase.Hitting)
            {
                AttackState.OnLastHitEnded();
            }
        }
        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);

            switch (AttackState.CurrentPhase)
            {
                case PlayerStateAttack.AttackPhase.Hitting:
                    if (isLastHitHit)
                    {
                        OnLastHitEnded();
                    }
                    break;

                case PlayerStateAttack.AttackPhase.Ending:
                    // The flag makes the kick check run once per action, on the first update seen
                    // in the Ending phase.
                    if (!isKickCancelHandled)
                    {
                        HandleKickCancel();
                    }
                    break;
            }
        }

        private void HandleKickCancel()
        {
            isKickCancelHandled = true;

            // Cancels the kick only when the attack has one and either the defender succeeded or
            // the last hit missed; the character then goes idle and the next action starts.
            if (AttackState.IsAttackHasKick() && IsOtherDefenseSuccess())
            {
                PlayAnimation(AnimationState.Idle, null);
                NextAction();
            }
        }

        private bool IsOtherDefenseSuccess()
        {
            // Also true when the last hit never connected, so a missed final hit cancels the kick
            // just like a successful defense.
            return PlayerController.Other.PlayerBattleState.DefenseState.IsDefenseSuccess || !isLastHitHit;
        }

        private bool isLastHitHit;
        private bool isKickCancelHandled;
    }
}
