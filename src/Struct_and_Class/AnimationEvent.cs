/*
 * Describes a timed event in a state, with hit data for attacks.
 */
using System;
using TrueSync;

namespace TaltaTix.Hope.Battle {
    [Serializable]
    public class AnimationEvent {
        public AnimationEventType EventType;
        public AnimationState State;
        public FP Time;
        public FP Range = BattleRange.DefaultRange;
        public HitDirection Direction;
        public bool IsLastHit;
        public HitAttackType AttackType;
        public string ClipName;
    }
}
