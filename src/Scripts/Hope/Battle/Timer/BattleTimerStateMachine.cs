// A round's clock: before the battle, the normal battle (round_duration), the overtime (overtime_duration,
// faster stamina and animations, HP drained each second) and after the battle. Fixed-point, so both clients agree.
using System;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.Battle.Timer
{
    /// <summary>
    /// Update must be called each tick with the tick's length; the StateChanged and
    /// OvertimeReduceHPRatio events tell the battle about part changes and overtime HP loss.
    /// </summary>
    public class BattleTimerStateMachine
    {
        /// <summary>
        /// One part of the round; startTime is counted from the start of the normal battle, so
        /// GetElapsedTime keeps counting across parts.
        /// </summary>
        public class TimerState
        {
            public readonly BattleTimerStateType StateType;
            public readonly FP StaminaRegenMultiplier;
            public readonly FP AnimationSpeedMultiplier;

            private readonly FP duration;
            private readonly FP startTime;

            public TimerState(BattleTimerStateType stateType, FP duration, FP startTime, FP staminaRegenMultiplier, FP animationSpeedMultiplier)
            {
                StateType = stateType;
                this.duration = duration;
                this.startTime = startTime;
                StaminaRegenMultiplier = staminaRegenMultiplier;
                AnimationSpeedMultiplier = animationSpeedMultiplier;
                TimeLeft = duration;
            }

            public FP TimeLeft { get; private set; }

            public bool IsOver => TimeLeft <= FP.Zero;

            // Time since the normal battle began.
            public FP GetElapsedTime()
            {
                // E.g. an overtime starting at 60 with duration 10 and 7 seconds left gives 63.
                return startTime + duration - TimeLeft;
            }

            public FP Advance(FP deltaTime)
            {
                // Clamped to TimeLeft so it never drops below zero; what is not used returns to
                // Update's loop and is spent in the next part.
                FP used = deltaTime < TimeLeft ? deltaTime : TimeLeft;
                TimeLeft -= used;
                return used;
            }
        }

        public event Action<BattleTimerStateType, BattleTimerStateType> StateChanged;
        public event Action<FP> OvertimeReduceHPRatio;

        /// <summary>
        /// When false, Update still leaves PreBattle but does not advance the clock.
        /// </summary>
        public bool Enabled { get; set; } = true;

        public TimerState CurrentState { get; private set; }

        private readonly GameConfig config;
        /// <summary>
        /// Overtime not yet turned into an HP loss; below one second after each DrainHP.
        /// </summary>
        private FP overtimeSecond;

        public BattleTimerStateMachine()
        {
            config = GameAuthentication.Instance.GameData.GameConfig;
            CurrentState = new TimerState(BattleTimerStateType.PreBattle, FP.Zero, FP.Zero, FP.One, FP.One);
        }

        public void Update(FP deltaTime)
        {
            // The first Update enters the normal battle before the Enabled check.
            if (CurrentState.StateType == BattleTimerStateType.PreBattle)
            {
                GoTo(new TimerState(BattleTimerStateType.NormalBattle, config.RoundDurationFP, FP.Zero, FP.One, FP.One));
            }

            if (!Enabled)
            {
                return;
            }

            // E.g. with 0.5 s of normal battle left and deltaTime 1.5, the normal battle takes
            // 0.5, the overtime begins and takes the remaining 1.0 in the same call; time left
            // over at PostBattle is dropped.
            while (deltaTime > FP.Zero && CurrentState.StateType != BattleTimerStateType.PostBattle)
            {
                FP used = CurrentState.Advance(deltaTime);
                deltaTime -= used;

                // The overtime ends at a later update than its last second's HP loss, once that loss is applied.
                if (CurrentState.StateType == BattleTimerStateType.Overtime && DrainHP(used) && CurrentState.IsOver)
                {
                    // On the next Update with time to spend, Advance returns zero, DrainHP finds
                    // under a second and the round moves to PostBattle.
                    break;
                }

                if (CurrentState.IsOver)
                {
                    GoToNextState();
                }
            }
        }

        // Whole seconds left in the current part of the round.
        public string GetDisplayTime()
        {
            // Rounded up, so 4.2 seconds shows "5" and only zero shows "0".
            return FP.Ceiling(CurrentState.TimeLeft).AsInt().ToString();
        }

        // Whether an HP loss was queued.
        private bool DrainHP(FP deltaTime)
        {
            overtimeSecond += deltaTime;
            bool drained = false;

            // Several losses can fire in one call, e.g. 0.5 carried plus 2.0 of overtime gives two
            // losses with 0.5 carried on.
            while (overtimeSecond >= FP.One)
            {
                overtimeSecond -= FP.One;
                OvertimeReduceHPRatio?.Invoke(config.OvertimeHPReductionFP);
                drained = true;
            }
            return drained;
        }

        private void GoToNextState()
        {
            FP elapsed = CurrentState.GetElapsedTime();

            if (CurrentState.StateType == BattleTimerStateType.NormalBattle)
            {
                // Reset so the first loss comes after one full second of overtime.
                overtimeSecond = FP.Zero;
                GoTo(new TimerState(BattleTimerStateType.Overtime, config.OvertimeDurationFP, elapsed,
                    config.OvertimeStaminaRatioFP, FP.One + config.OvertimeAnimationSpeedIncreaseFP));
            }
            else
            {
                // Reached after the overtime; PostBattle's zero duration and the loop's PostBattle
                // check stop any further advancing.
                GoTo(new TimerState(BattleTimerStateType.PostBattle, FP.Zero, elapsed, FP.One, FP.One));
            }
        }

        private void GoTo(TimerState state)
        {
            BattleTimerStateType oldState = CurrentState.StateType;
            CurrentState = state;
            // Raised after CurrentState is replaced, so handlers already see the new state.
            StateChanged?.Invoke(oldState, state.StateType);
        }
    }
}
