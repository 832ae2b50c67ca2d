// The battle's seeded random numbers: both clients of a match seed it alike, so every roll agrees
// (fixed-point and integer only, no floating point).
using TrueSync;

namespace TaltaTix.Hope.Utilities
{
    public class Randomize
    {
        private int seed;
        private ulong state;

        public Randomize()
        {
            SetSeed(0);
        }

        public void SetSeed(int seed)
        {
            this.seed = seed;
            state = (ulong)(uint)seed;
        }

        public int GetSeed()
        {
            return seed;
        }

        // A number in [0, 1).
        public FP NextFP()
        {
            return FP.FromRaw((long)(NextUInt64() >> 32));
        }

        // An integer in [min, max); min when the range is empty.
        public int Next(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            ulong range = (ulong)((long)max - min);
            return (int)(min + (long)(NextUInt64() % range));
        }

        // A number in [min, max).
        public FP Next(FP min, FP max)
        {
            return min + (max - min) * NextFP();
        }

        // SplitMix64.
        private ulong NextUInt64()
        {
            state += 0x9E3779B97F4A7C15UL;
            ulong z = state;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }
    }
}
