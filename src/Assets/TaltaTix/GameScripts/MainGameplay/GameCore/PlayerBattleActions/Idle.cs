/*
 * Idle between cards that also keeps the fighters close. It walks forward when the opponent is
 * beyond the configured maximum range and returns to idle once within the default range. It also
 * updates the idle run time that IsIdleBeforeOtherPlayerStepBackDone compares between the two
 * players.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.PlayerBattleStates;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class Idle : PlayerBattleAction
    {
        private State currentState;
        /// <summary>
        /// Both distances are config values in block ranges, read once when the action is created.
        /// </summary>
        private FP maxDistance = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.PlayersMaxRangeFP * BattleRange.BlockRange;
        private FP forwardStopDistance = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.PlayersDefaultRangeFP * BattleRange.BlockRange;

        enum State
        {
            Idle,
            Forward,
        }

        public override bool ShouldPerformAction() => true;

        protected override void OnStart()
        {
            PlayIdle();
        }

        protected override void OnUpdate(FP deltaTime)
        {
            base.OnUpdate(deltaTime);
            PlayerController.PlayerBattleState.IdleState.UpdateRunTime(deltaTime);
            MaintainDistance();
        }

        // Simulate a BattleRange in idle state, so player will always resume to chase each other if they are far away.
        private void MaintainDistance()
        {
            // Between maxDistance and forwardStopDistance the current state is kept, and the state
            // checks stop the same animation from being replayed every frame.
            if (IsWalkForwardAllowed() && IsTooFar() && currentState != State.Forward) {
                PlayWalkForward();
            }
            else if (IsInForwardStopDistance() && currentState != State.Idle) {
                PlayIdle();
            }
        }

        private void PlayIdle()
        {
            currentState = State.Idle;
            // The state changes even when dead, but no animation is played.
            if (!BattleController.IsDead) {
                PlayAnimation(AnimationState.Idle);
            }
        }

        private void PlayWalkForward()
        {
            currentState = State.Forward;
            if (!BattleController.IsDead) {
                PlayAnimation(AnimationState.WalkForward);
            }
        }

        private bool IsTooFar() => !IsInDistance(maxDistance);

        private bool IsInForwardStopDistance() => IsInDistance(forwardStopDistance);

        /// <summary>
        /// After this player's own step back, walking forward is allowed only if the opponent also
        /// stepped back and went idle later.
        /// </summary>
        private bool IsWalkForwardAllowed() => !IsStepBackCard(CurrentCard) || IsIdleBeforeOtherPlayerStepBackDone();

        private bool IsIdleBeforeOtherPlayerStepBackDone()
        {
            PlayerBattleCard otherCard = PlayerController.Other.LatestCard;
            PlayerStateIdle otherIdle = PlayerController.Other.PlayerBattleState.IdleState;
            FP myIdleTime = PlayerController.PlayerBattleState.IdleState.ElaspedTime;
            // A shorter opponent idle time means this player became idle first, e.g. 0.3 against
            // 0.8.
            return IsStepBackCard(otherCard) && otherIdle.IsRunning && otherIdle.ElaspedTime < myIdleTime;
        }

        private bool IsStepBackCard(PlayerBattleCard card) => card != null && card.GameData.CardType == CardType.Defense && card.ActionsConfig.DefenseCategory == CardDefenseCategory.StepBack;
    }
}
