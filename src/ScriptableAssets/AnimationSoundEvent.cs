/*
 * Describes a sound cue at a point in a state's timeline, with optional strength and direction
 * filters.
 */
using System;
using TaltaTix.Hope.Sound;
using TrueSync;
using UnityEngine;
using UnityEngine.Serialization;

namespace TaltaTix.Hope.Battle {
    [Serializable]
    public class AnimationSoundEvent {
        [SerializeField] private SoundIDs.Serializable sound;
        [FormerlySerializedAs("time")] [SerializeField] public FP Time;
        [SerializeField] private bool stopOnInterrupted;
        [SerializeField] private HitStrength hitStrength;
        [SerializeField] private HitDirection hitDirection;
        [SerializeField] private float volumeMultiplier;

        public SoundIDs Sound => sound;
        public bool StopOnInterrupted => stopOnInterrupted;
        /// <summary>
        /// An unset or non-positive multiplier counts as 1.
        /// </summary>
        public float VolumeMultiplier => volumeMultiplier > 0f ? volumeMultiplier : 1f;

        /// <summary>
        /// The filters apply only when AnimationModifiers lists this sound for the given state;
        /// then strength and direction must both match, and otherwise the event always matches.
        /// </summary>
        public bool MatchAnimParams(AnimationState animState, AnimStateParams animStateParams) {
            if (AnimationModifiers.SoundsReqParams.TryGetValue(animState, out var soundReqSet) &&
                soundReqSet.Contains(sound)) {
                return hitStrength == animStateParams.Strength && hitDirection == animStateParams.Direction;
            }

            return true;
        }
    }
}
