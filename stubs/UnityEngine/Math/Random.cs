// Stand-in for Unity's Random: a seeded xorshift generator (InitState sets the seed); Range is min-inclusive,
// max-exclusive for ints and inclusive for floats, as in Unity.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint state = 0x9E3779B9u;

        public static void InitState(int seed)
        {
            state = (uint)seed;
            if (state == 0)
            {
                state = 0x9E3779B9u;
            }
        }

        private static uint Next()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return state;
        }

        private static float value
        {
            get { return (Next() >> 8) / 16777215f; }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return min + (int)(Next() % (uint)(max - min));
        }
    }
}
