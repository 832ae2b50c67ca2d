/*
 * Evaluates Unity AnimationCurves as TrueSync fixed-point values, including a looping mode in
 * which each full pass adds the last key's value on top. Also defines a comparer that matches
 * objects by reference only.
 */
using System.Collections.Generic;
using TrueSync;
using UnityEngine;

public static class AnimationCurveExtensions
{
    public static FP CurveLength(this AnimationCurve curve)
    {
        // The length is the last key's time, which treats the curve as starting at time 0. A curve
        // with no keys throws here.
        return (FP)curve.keys[curve.length - 1].time;
    }

    public static FP LoopEvaluate(this AnimationCurve curve, FP time, bool loop)
    {
        // Each completed loop adds the last key's value, so the result climbs like a staircase.
        // With length 2, last value 3 and time 5, this gives 2 * 3 + Evaluate(1).
        FP loopCount = FP.Floor(time / curve.CurveLength());
        return loopCount * (FP)curve.keys[curve.length - 1].value + (FP)curve.Evaluate((time % curve.CurveLength()).AsFloat());
    }

    /// <summary>
    /// Returns the value at currentTime minus the value at passTime. Without loop, times past the
    /// end follow the curve's own wrap settings.
    /// </summary>
    public static FP EvaluateDiff(this AnimationCurve curve, FP currentTime, FP passTime, bool loop = false)
    {
        FP currentValue = 0;
        FP passValue = 0;

        if (loop)
        {
            currentValue = curve.LoopEvaluate(currentTime, loop);
            passValue = curve.LoopEvaluate(passTime, loop);
        }
        else
        {
            currentValue = (FP)curve.Evaluate(currentTime.AsFloat());
            passValue = (FP)curve.Evaluate(passTime.AsFloat());
        }

        return currentValue - passValue;
    }
}

namespace System
{
    public class ReferenceEqualityComparer : EqualityComparer<Object>
    {
        /// <summary>
        /// Equality ignores any overridden Equals and uses identity only. The hash still comes from
        /// the object's own GetHashCode, and null hashes to 0.
        /// </summary>
        public override bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }
        public override int GetHashCode(object obj)
        {
            if (obj == null) return 0;
            return obj.GetHashCode();
        }
    }
}
