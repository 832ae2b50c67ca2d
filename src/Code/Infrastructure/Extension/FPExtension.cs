/*
 * Fixed-point helpers for TrueSync FP values: clamping, percent conversion, parsing decimal
 * strings and summing; an empty sequence sums to zero.
 */
using System;
using System.Collections.Generic;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Extension
{
    public static class FPExtension
    {
        public static FP Clamp(this FP val, FP min, FP max)
        {
            if (val < min)
            {
                return min;
            }

            return val > max ? max : val;
        }

        public static FP addWithClamp(this FP val, FP addVal, FP min, FP max)
        {
            return (val + addVal).Clamp(min, max);
        }

        public static FP FromPercent(this FP val)
        {
            return val / (FP)100;
        }

        public static FP FromRemainPercent(this FP val)
        {
            // Converts a percent into the remaining fraction; 25 becomes 0.75.
            return ((FP)100 - (FP)val) / (FP)100;
        }

        public static FP ToFP(this string valString)
        {
            if (string.IsNullOrEmpty(valString)) return FP.Zero;
            FP valFP = FP.Zero;
            try
            {
                // Parses without float: the dot is removed, the digits are parsed as an int, and
                // the result is divided by 10 once per digit after the dot, so "12.345" becomes
                // 12345 / 10^3 = 12.345.
                int posDot = valString.IndexOf(".");
                int posDiff = 0;
                if (posDot >= 0)
                {
                    valString = valString.Remove(posDot, 1);
                    posDiff = valString.Length - posDot;
                }
                int valNum = int.Parse(valString);
                valFP = (FP)valNum;
                for (int i = 0; i < posDiff; ++i)
                {
                    valFP = valFP / (FP)10;
                }
            }
            catch (Exception)
            {
            }
            // Any parse failure, such as a second dot or a value beyond int range, leaves valFP at
            // zero, because it is assigned only after int.Parse succeeds.
            return valFP;
        }

        public static string ToString(this FP val, string format)
        {
            // Formatting goes through float, so the text may differ slightly from the exact
            // fixed-point value.
            return val.AsFloat().ToString(format);
        }

        public static FP Floor(this FP val)
        {
            return FP.Floor(val);
        }

        public static FP Sum(this IEnumerable<FP> toSum)
        {
            FP sum = FP.Zero;
            foreach (FP number in toSum)
                sum += number;

            return sum;
        }
    }
}
