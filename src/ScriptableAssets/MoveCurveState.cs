/*
 * Defines one animation state: its events, sound events, attack range and move curve. Subclasses
 * can pick curves by params.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.MainGameplay.Extension;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.Battle {
    [CreateAssetMenu(menuName = "HOPE/Animation State")]
    public class MoveCurveState : ScriptableObject {
        [SerializeField] public AnimationState State;
        [SerializeField] public List<AnimationEvent> Events;
        [SerializeField] public List<AnimationSoundEvent> SoundEvents;
        [SerializeField] public FP AttackRange;
        
        [SerializeField] public AnimCurve Curve;

        public FP GetLength(AnimStateParams animStateParams) {
            return GetCurve(animStateParams,FP.Zero).MoveCurve.Length;
        }

        /// <summary>
        /// Base states ignore params and time; subclasses override this to choose a curve.
        /// </summary>
        public virtual AnimCurve GetCurve(AnimStateParams animStateParams, FP stateTime) {
            return Curve;
        }

        public virtual void EvaluateSpecialEvent(AnimCurve curve, FP time, FP delta, AnimStateParams stateParams, Action<AnimationEvent> onEvent) {
        }

        /// <summary>
        /// Returns the distance moved between time - delta and time, with the earlier time clamped
        /// at 0. Non-looped curves stop adding distance past Length because Evaluate clamps.
        /// </summary>
        public static FP CalculateMoveDelta(FPCurve curve, FP time, FP delta) {
            FP prevTime = time - delta;
            FP currTime = time;
            if (prevTime < FP.Zero) prevTime = FP.Zero;

            // Calculate for looped animation
            if (curve.IsLooped) {
                // Example: with Length 1, prev 0.8 and current 1.1 fall in different cycles, so
                // the result is (E(1) - E(0.8)) + (E(0.1) - E(0)).
                if ((prevTime / curve.Length).Floor() != (currTime / curve.Length).Floor()) {
                    // Check from end to start
                    FP time1 = curve.Evaluate(curve.Length) - curve.Evaluate(prevTime % curve.Length);
                    FP time2 = curve.Evaluate(currTime % curve.Length) - curve.Evaluate(FP.Zero);
                    return time1 + time2;
                }

                return curve.Evaluate(currTime % curve.Length) - curve.Evaluate(prevTime % curve.Length);
            }

            return curve.Evaluate(currTime) - curve.Evaluate(prevTime);
        }
    }
}
