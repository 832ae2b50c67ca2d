/*
 * Holds an animation curve as fixed-point keyframes so it can be evaluated the same way on every
 * machine. The Initialize overloads build the keyframes from Unity keys, another FPCurve or an
 * AnimationCurve, and each sets Length to the last key's time. Evaluate clamps time into [0,
 * Length] and interpolates with cubic Hermite segments. GetAnimationCurve converts back to a Unity
 * curve for editing or display.
 */
using System.Collections.Generic;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;
using UnityEngine.Serialization;

namespace TaltaTix.Hope.Battle {
    public class FPCurve: ScriptableObject {
        [SerializeField, ReadOnly] public string ClipName;
        [SerializeField, ReadOnly] public bool IsLooped;
        [SerializeField, ReadOnly] public FP Length;
        [SerializeField, ReadOnly]
        public List<KeyFrameTS> keyframes;

        /// <summary>
        /// Needs at least one key. The first key is forced to time 0 after the assertion, so Length
        /// counts from zero.
        /// </summary>
        public void Initialize(string clipName, Keyframe[] keyframe, bool looped) {
            ClipName = clipName;
            IsLooped = looped;
            if (keyframes == null) {
                keyframes = new List<KeyFrameTS>();
            } else {
                keyframes.Clear();
            }

            Debug.AssertFormat(keyframe[0].time == 0, "Invalid frame time for 1st frame: {0} {1}", clipName,
                keyframe[0].time);
            keyframe[0].time = 0;
            foreach (Keyframe frame in keyframe) {
                keyframes.Add(new KeyFrameTS {
                    inTangent = frame.inTangent,
                    outTangent =  frame.outTangent,
                    tangentMode = frame.tangentMode,
                    time = frame.time,
                    value = frame.value
                });
            }

            Length = CurveLength();
        }

        /// <summary>
        /// Shares the other curve's keyframe list instead of copying it, so later edits to either
        /// list show in both.
        /// </summary>
        public void Initialize(FPCurve curve) {
            ClipName = curve.ClipName;
            IsLooped = curve.IsLooped;
            keyframes = curve.keyframes;
            Length = CurveLength();
        }
        /// <summary>
        /// Copies tangents, time and value from each key; IsLooped is always false here.
        /// </summary>
        public void Initialize(AnimationCurve curve, string name) {
            ClipName = name;
            IsLooped = false;
            var framesArray = curve.keys;
            keyframes = new List<KeyFrameTS>(framesArray.Length);
            for (int i = 0; i < framesArray.Length; i++) {
                var frame = framesArray[i];
                keyframes.Add(new KeyFrameTS {
                    inTangent = frame.inTangent,
                    outTangent =  frame.outTangent,
                    time = frame.time,
                    value = frame.value
                });
            }

            Length = CurveLength();
        }

        /// <summary>
        /// Keyframe fields are compared exactly, with no epsilon.
        /// </summary>
        public bool IsEqual(FPCurve curve) {
            if (curve.ClipName != ClipName ||
                curve.IsLooped != IsLooped ||
                curve.Length != Length ||
                curve.keyframes.Count != keyframes.Count) {
                return false;
            }

            for (int i = 0; i < keyframes.Count; i++) {
                var first = keyframes[i];
                var second = curve.keyframes[i];
                if (first.inTangent != second.inTangent ||
                    first.outTangent  != second.outTangent  ||
                    first.tangentMode != second.tangentMode ||
                    first.time != second.time ||
                    first.value != second.value) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Carries over only tangents, time and value.
        /// </summary>
        public AnimationCurve GetAnimationCurve() {
            var keys = new List<Keyframe>();
            foreach (var frame in keyframes) {
                keys.Add(new Keyframe() {
                    inTangent = frame.inTangent.AsFloat(),
                    outTangent = frame.outTangent.AsFloat(), 
                    time = frame.time.AsFloat(),
                    value = frame.value.AsFloat()
                });
            }
            return new AnimationCurve(keys.ToArray());
        }

        public FP Evaluate(FP time) {
            return Evaluate(time, FP.Zero);
        }

        /// <summary>
        /// Example: keys (0, 0) and (2, 4) with zero tangents at time 1 give localTime 0.5, weights
        /// a = d = 0.5, and a result of 2. With fewer than two keys, defaultValue is returned.
        /// </summary>
        public FP Evaluate(FP time, FP defaultValue) {
            time = time.Clamp(0, Length);
            
            for (int i = 0; i < keyframes.Count - 1; i++) {
                KeyFrameTS keyframe = keyframes[i];
                KeyFrameTS nextKeyframe = keyframes[i + 1];

                // A time within epsilon of a segment's end key is taken by that segment, so a time
                // exactly on an inner key or on Length returns that key's value.
                bool isAtNextKey = nextKeyframe.time <= time + FP.Epsilon && nextKeyframe.time >= time - FP.Epsilon;
                if (!isAtNextKey && (nextKeyframe.time <= time || keyframe.time > time)) continue; 
                FP localTime = (time - keyframe.time) / (nextKeyframe.time - keyframe.time);

                FP timeDiff = nextKeyframe.time - keyframe.time;
                var m0 = keyframe.outTangent * timeDiff;
                var m1 = nextKeyframe.inTangent * timeDiff;
                var t2 = localTime * localTime;
                var t3 = t2 * localTime;

                // The cubic Hermite basis, with tangents scaled by the segment width in m0 and m1.
                var a = 2 * t3 - 3 * t2 + 1;
                var b = t3 - 2 * t2 + localTime;
                var c = t3 - t2;
                var d = -2 * t3 + 3 * t2;

                return a * keyframe.value + b * m0 + c * m1 + d * nextKeyframe.value;
            }
            
            return defaultValue;
        }

        /// <summary>
        /// Throws on an empty keyframe list.
        /// </summary>
        private FP CurveLength() {
            return keyframes[keyframes.Count - 1].time;
        }
    }
}
