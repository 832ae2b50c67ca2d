// Stand-in for Unity's Hash128: a 128-bit value printed and parsed as 32 hex digits.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Hash128, has no isValid, Compute, Append or ordering comparison.
    /// </summary>
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly ulong high;
        private readonly ulong low;

        public Hash128(ulong high, ulong low)
        {
            this.high = high;
            this.low = low;
        }

        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? string.Empty).PadLeft(32, '0');
            ulong h = ulong.Parse(hex.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            ulong l = ulong.Parse(hex.Substring(16, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Hash128(h, l);
        }

        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }

        public bool Equals(Hash128 other)
        {
            return high == other.high && low == other.low;
        }

        public override bool Equals(object other)
        {
            return other is Hash128 h && Equals(h);
        }

        public override int GetHashCode()
        {
            return high.GetHashCode() ^ low.GetHashCode();
        }

        public override string ToString()
        {
            return high.ToString("x16", CultureInfo.InvariantCulture) + low.ToString("x16", CultureInfo.InvariantCulture);
        }
    }
}
