// Part of the TrueSync replacement: deterministic sine and cosine on FP (range reduction and a Taylor series
// in fixed point), used by the rotation types.
namespace TrueSync
{
    internal static class FixedTrig
    {
        public static FP Sin(FP radians)
        {
            FP x = radians % FP.TwoPi;
            if (x > FP.Pi)
            {
                x -= FP.TwoPi;
            }
            else if (x < -FP.Pi)
            {
                x += FP.TwoPi;
            }

            if (x > FP.PiOver2)
            {
                x = FP.Pi - x;
            }
            else if (x < -FP.PiOver2)
            {
                x = -FP.Pi - x;
            }

            FP squared = x * x;
            FP term = x;
            FP sum = x;
            for (int n = 1; n <= 8; n++)
            {
                term = -term * squared / (FP)((2 * n) * (2 * n + 1));
                sum += term;
            }

            return sum;
        }

        public static FP Cos(FP radians)
        {
            return Sin(radians + FP.PiOver2);
        }
    }
}
