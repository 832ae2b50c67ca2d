/*
 * Move-curve asset for a state with a lead-in: PreCurve plays first, then the state's own Curve
 * loops, and LoopStarted is raised once the lead-in is done.
 */
using System;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
	[CreateAssetMenu(menuName = "HOPE/Animation State Looped")]
	public class MoveCurveStateLooped : MoveCurveState
	{
		[SerializeField]
		public AnimCurve PreCurve;
		[SerializeField]
		public AnimCurve PostCurve;

		public override AnimCurve GetCurve(AnimStateParams animStateParams, FP stateTime)
		{
			// LoopOnly, which is set when a blocked hit returns to a block stance, skips PreCurve
			// and starts on the loop curve.
			bool playPreCurve = stateTime < this.PreCurve.MoveCurve.Length && !animStateParams.LoopOnly;
			return !playPreCurve ? Curve : this.PreCurve;
		}

        public override void EvaluateSpecialEvent(AnimCurve curve, FP time, FP delta, AnimStateParams stateParams, Action<AnimationEvent> onEvent)
        {
            // Fires as time crosses the PreCurve's length, with time 0 for the loop.
            if (ReferenceEquals(curve, this.PreCurve) && time - delta <= this.PreCurve.MoveCurve.Length && time >= this.PreCurve.MoveCurve.Length)
            {
                var animationEvent = new AnimationEvent();
                animationEvent.EventType = AnimationEventType.LoopStarted;
                animationEvent.Time = 0;
                animationEvent.State = State;
                onEvent(animationEvent);
                return;
            }
        }
    }
}
