/*
 * Tracks time through an animation state's move curve and raises animation, sound, special and end
 * events as that time passes. SetAnimationState picks the state from the move set and resets both
 * clocks. UpdateState is then called with each frame's delta: it advances the state time and the
 * curve time, fires events whose times fall in the interval just crossed, lets the state choose a
 * new curve, and returns the movement delta for the step. For looped states, made of an intro
 * curve followed by a repeating curve, event times are mapped onto intro-plus-loop time so that
 * loop events fire on every cycle. Init must run first, since the state lookup uses the move set.
 */
namespace TaltaTix.Hope.Battle
{
    using System;
    using TrueSync;
    using UnityEngine;

    public class MoveCurveStateController
    {
        /// <summary>
        /// Lower bound for the end-event time as a fraction of the curve length.
        /// </summary>
        private const float maxBlendCutOff = 0.8f;
        private MoveStates moveSet;
        private AnimationState animState;
        private AnimStateParams animParams;
        /// <summary>
        /// Curve time at the start of the current step; events fire when their time lies in
        /// (previousCurveTime, CurrentCurveTime].
        /// </summary>
        private FP previousCurveTime;
        private MoveCurveState curveState;

        public event Action<AnimationEvent> AnimationEventTriggered;

        public event Action<AnimationSoundEvent> SoundEventTriggered;

        public event Action CurveChanged;

        public event Action CurveTimeChanged;

        public string ClipName
        {
            get { return Curve?.MoveCurve?.ClipName; }
        }

        public MoveCurveState CurveState
        {
            get { return curveState; }
        }

        public AnimCurve Curve { get; private set; }

        /// <summary>
        /// Time since the state was entered; unlike CurrentCurveTime, it is not reset when the
        /// curve changes.
        /// </summary>
        public FP CurrentStateTime { get; private set; }

        public FP CurveLength
        {
            get { return Curve.MoveCurve.Length; }
        }

        public FP CurrentCurveTime { get; private set; }

        public bool IsLoopedState
        {
            get { return curveState is MoveCurveStateLooped; }
        }

        /// <summary>
        /// For a looped state this is the intro length plus one loop length; otherwise it is just
        /// the current curve's length.
        /// </summary>
        public FP TotalCurveLength
        {
            get
            {
                MoveCurveStateLooped looped = curveState as MoveCurveStateLooped;
                if (looped != null)
                {
                    return looped.PreCurve.MoveCurve.Length + looped.Curve.MoveCurve.Length;
                }

                return CurveLength;
            }
        }

        /// <summary>
        /// True when the state is looped or the current curve loops on its own; in either case no
        /// end event is raised.
        /// </summary>
        private bool isLooped
        {
            get { return curveState is MoveCurveStateLooped || Curve.MoveCurve.IsLooped; }
        }

        public void Init(MoveStates moveSet)
        {
            this.moveSet = moveSet;
            this.curveState = null;
            this.Curve = null;
        }

        public void SetAnimationState(AnimationState animState, AnimStateParams animParams)
        {
            this.animState = animState;
            this.animParams = animParams;
            this.curveState = moveSet.StatesLookup[animState];
            CurrentStateTime = FP.Zero;
            CurrentCurveTime = FP.Zero;
            // Forcing makes the curve reset and the zero-time event pass run even when the curve
            // is unchanged, so re-entering a state fires its start events again.
            UpdateCurve(true);
        }

        public FP GetSpeedMultiplier()
        {
            // Progress through the current cycle: a curve time of 2.5 on a length-2 curve gives
            // 0.5 / 2 = 0.25, which is then sampled on the speed curve.
            FP curveProgress = (CurrentCurveTime % CurveLength) / CurveLength;
            return Curve.SpeedCurve.Evaluate(curveProgress, FP.One);
        }

        // Call this every frame to update the current curve/state
        public FP UpdateState(FP delta)
        {
            // Captured before advancing so EvaluateEvents sees the interval just crossed.
            previousCurveTime = CurrentCurveTime;
            CurrentCurveTime += delta;

            CurrentStateTime += delta;
            CurveTimeChanged?.Invoke();
            // Events are checked against the old curve before UpdateCurve may switch it; a new
            // curve then gets its own evaluation at time zero.
            EvaluateEvents(delta);
            UpdateCurve();
            // The movement delta is computed from whichever curve is active after a possible
            // switch.
            return MoveCurveState.CalculateMoveDelta(Curve.MoveCurve, CurrentCurveTime, delta);
        }

        public void UpdateCurve(bool forceEvaluateEvents = false)
        {
            AnimCurve newCurve = curveState.GetCurve(animParams, CurrentStateTime);

            if (Curve != newCurve || forceEvaluateEvents)
            {
                Curve = newCurve;

                // When the state is looped and the new curve also loops, the curve time keeps
                // running and nothing fires here; otherwise the clock restarts on the new curve.
                if (!IsLoopedState || !newCurve.MoveCurve.IsLooped)
                {
                    CurrentCurveTime = FP.Zero;
                    // Set to -1 so that an event at exactly time zero passes the strict evt.Time >
                    // from test.
                    previousCurveTime = -FP.One;
                    CurveChanged?.Invoke();
                    CurveTimeChanged?.Invoke();
                    EvaluateEvents(FP.Zero);
                }
            }
        }

        private void EvaluateEvents(FP delta)
        {
            FP from = previousCurveTime;
            FP to = CurrentCurveTime;

            if (IsLoopedState)
            {
                var loopCurve = curveState as MoveCurveStateLooped;
                var introCurve = loopCurve.PreCurve.MoveCurve;
                var loopAnimCurve = loopCurve.Curve.MoveCurve;

                // Example: intro length 1, loop length 2, state time 4.5 gives (4.5 - 1) % 2 = 1.5
                // on the loop, so to = 2.5, and from is moved back by the same step width.
                if (CurrentStateTime > introCurve.Length)
                {
                    FP elapsedTimeOnLoop = (CurrentStateTime - introCurve.Length) % loopAnimCurve.Length;

                    to = introCurve.Length + elapsedTimeOnLoop;
                    from = to - (CurrentCurveTime - from);
                }
            }

            // Animation Events
            for (int i = 0; i < curveState.Events.Count; i++)
            {
                AnimationEvent evt = curveState.Events[i];

                if (evt.Time > from && evt.Time <= to)
                {
                    RaiseAnimationEvent(evt);
                }
            }

            // Sound Events
            for (int i = 0; i < curveState.SoundEvents.Count; i++)
            {
                AnimationSoundEvent evt = curveState.SoundEvents[i];
                // Sound events must also match the current state and params, not just the time
                // window.
                if (evt.Time > from && evt.Time <= to && evt.MatchAnimParams(animState, animParams))
                {
                    SoundEventTriggered?.Invoke(evt);
                }
            }

            // Special Events
            curveState.EvaluateSpecialEvent(Curve, CurrentCurveTime, delta, animParams, RaiseAnimationEvent);

            // End Event
            EvaluateEndEvent();
        }

        /// <summary>
        /// Uses the raw previous and current curve times, so it fires once, on the step that
        /// crosses animEventTime.
        /// </summary>
        private void EvaluateEndEvent()
        {
            if (!isLooped)
            {
                // Example: length 1.0 with blend 0.3 gives 0.7, which is raised to the 0.8 floor;
                // with blend 0.1 the end event stays at 0.9.
                FP animEventTime = CurveLength - animParams.BlendingTime;
                FP minAnimEventTime = CurveLength * maxBlendCutOff;
                if (animEventTime < minAnimEventTime)
                {
                    animEventTime = minAnimEventTime;
                }

                if (previousCurveTime < animEventTime && CurrentCurveTime >= animEventTime)
                {
                    AnimationEvent evt = new AnimationEvent();
                    evt.EventType = AnimationEventType.AnimationEnd;
                    evt.Time = animEventTime;
                    RaiseAnimationEvent(evt);
                }
            }
        }

        private void RaiseAnimationEvent(AnimationEvent e)
        {
            // Stamps the current state and clip onto the event object itself before listeners see
            // it.
            e.State = animState;
            e.ClipName = Curve.MoveCurve.ClipName;
            AnimationEventTriggered?.Invoke(e);
        }
    }
}
