/*
 * Options for entering a state; Default is a single shared instance, so writing its fields changes
 * it for all users.
 */
using TrueSync;

namespace TaltaTix.Hope.Battle {
    public class AnimStateParams {
        public static readonly AnimStateParams Default = new AnimStateParams();
        public HitDirection Direction = HitDirection.None;
        public FP DistanceRatio = FP.One;
        public HitStrength Strength = HitStrength.None;
        /// <summary>
        /// Cross-fade time in seconds: One / 5 gives 0.2 s.
        /// </summary>
        public FP BlendingTime = FP.One / 5;
        public FP SpeedRatio = FP.One;
        public bool IsKillingBlow = false;
        public bool IsDefenseBreaking = false;
        public bool IsBlocking = false;
        public bool LoopOnly = false;
        public object Payload = null;
    }
}
