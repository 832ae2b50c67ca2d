/*
 * Small math helpers. One takes three Perlin samples at different rows and remaps them from about
 * 0..1 to about -1..1; the other is an inclusive range test.
 */
using UnityEngine;

namespace TaltaTix.Hope.Utilities
{
    public static class MathHelper
    {
        public static Vector3 SimplePerlinNoise(float t)
        {
            return (new Vector3(Mathf.PerlinNoise(t, 0), Mathf.PerlinNoise(t, 0.5f), Mathf.PerlinNoise(t, 1)) * 2) - Vector3.one;
        }

        public static bool Between(this int val, int from, int to)
        {
            return from <= val && val <= to;
        }
    }
}
