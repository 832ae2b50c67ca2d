/*
 * Move-curve asset for the GetHit state that picks a reaction curve from the hit's strength and
 * direction and raises knockdown events along it. GetCurve returns one of the serialized curves
 * for each HitStrength, using per-direction arrays for ordinary hits. EvaluateSpecialEvent
 * receives the curve being played, the current time and the step just taken, and emits
 * KnockdownStart and KnockdownEnd for the knockdown strengths.
 */
using System;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
	[CreateAssetMenu(menuName = "HOPE/Animation State GetHit")]
	public class MoveCurveStateHit : MoveCurveState
	{
		/// <summary>
		/// The directional arrays are indexed by the integer value of HitDirection, so each must
		/// list its curves in that enum's order and be long enough for every direction used.
		/// </summary>
		[SerializeField]
		public AnimCurve[] lightHits;
		[SerializeField]
		public AnimCurve[] mediumHits;
		[SerializeField]
		public AnimCurve[] heavyHits;
		[SerializeField]
		public AnimCurve[] deadHits;
		[SerializeField]
		public AnimCurve[] blockHits;
		[SerializeField]
		public AnimCurve blockBreakHit;
		[SerializeField]
		public AnimCurve stabHitsStart;
		[SerializeField]
		public AnimCurve stabHitsEnd;
		[SerializeField]
		public AnimCurve stabDead;
		[SerializeField]
		public AnimCurve knockBackHit;
		[SerializeField]
		public AnimCurve knockDownHitStart;
		[SerializeField]
		public AnimCurve knockDownHitEnd;
		[SerializeField]
		public AnimCurve doubleKnockDownHit;
		[SerializeField]
		public AnimCurve knockDownDead;
		[SerializeField]
		public AnimCurve shankHit;
		[SerializeField]
		public AnimCurve shankDead;

		public override AnimCurve GetCurve(AnimStateParams stateParams, FP stateTime)
		{
			// Only the directional cases use this index. Unity's Debug.Assert only logs, so
			// execution continues into the array access either way.
			int directionIdx = (int)stateParams.Direction;
			switch (stateParams.Strength)
			{
				case HitStrength.Light:
					Debug.Assert(stateParams.Direction != HitDirection.None, "Hit direction is not set!");
					return this.lightHits[directionIdx];
				case HitStrength.Medium:
					Debug.Assert(stateParams.Direction != HitDirection.None, "Hit direction is not set!");
					return this.mediumHits[directionIdx];
				case HitStrength.Heavy:
					Debug.Assert(stateParams.Direction != HitDirection.None, "Hit direction is not set!");
					return this.heavyHits[directionIdx];
				case HitStrength.Block:
					Debug.Assert(stateParams.Direction != HitDirection.None, "Hit direction is not set!");
					return this.blockHits[directionIdx];
				case HitStrength.Dead:
					Debug.Assert(stateParams.Direction != HitDirection.None, "Hit direction is not set!");
					return this.deadHits[directionIdx];
				case HitStrength.BlockBreak:
					return this.blockBreakHit;
				case HitStrength.Knockdown:
                    return this.knockDownHitStart;
                case HitStrength.KnockdownEnd:
                    return this.knockDownHitEnd;
                case HitStrength.DoubleKnockdown:
                    return this.doubleKnockDownHit;
                case HitStrength.KnockdownDead:
                    return this.knockDownDead;
                case HitStrength.Knockback:
                    return this.knockBackHit;
				case HitStrength.Shank:
					return this.shankHit;
				case HitStrength.ShankDead:
					return this.shankDead;
				case HitStrength.Stab:
					return this.stabHitsStart;
				case HitStrength.StabEnd:
					return this.stabHitsEnd;
				case HitStrength.StabDead:
					var existsStabDead = stabDead != null && stabDead.MoveCurve != null;
					// Falls back to element 4 of deadHits when no stabDead curve is assigned, or
					// when it has no MoveCurve.
					return existsStabDead ? this.stabDead : this.deadHits[4];
				// Any other strength logs an assertion and returns null.
				default:
					Debug.Assert(false, "Invalid hit state!");
					return null;
			}
		}

		public override void EvaluateSpecialEvent(AnimCurve curve, FP time, FP delta, AnimStateParams stateParams, Action<AnimationEvent> onEvent)
		{
			// Only the three knockdown strengths produce events; every other strength returns
			// without effect.
			switch (stateParams.Strength)
			{
				case (HitStrength.Knockdown):
				case (HitStrength.MidAirKnockdown):
				case (HitStrength.DoubleKnockdown):
					// KnockdownStart fires only when time is exactly zero; both events carry the
					// curve length as their time.
					if (curve.MoveCurve != null && time == FP._0)
					{
						var animationEvent = new AnimationEvent();
						animationEvent.EventType = AnimationEventType.KnockdownStart;
						animationEvent.Time = curve.MoveCurve.Length;
						animationEvent.State = State;
						onEvent(animationEvent);
					}
					else if (curve.MoveCurve != null && time - delta < curve.MoveCurve.Length && time >= curve.MoveCurve.Length)
					{
						// Reached on the step that crosses the curve's end. With length 1.2, time
						// 1.25 and delta 0.1, the previous time 1.15 is below 1.2, so the event
						// fires; on the next step the previous time is 1.25, so it does not fire
						// again.
						var animationEvent = new AnimationEvent();
						animationEvent.EventType = AnimationEventType.KnockdownEnd;
						animationEvent.Time = curve.MoveCurve.Length;
						animationEvent.State = State;
						onEvent(animationEvent);
					}
					break;
			}
		}
	}
}
