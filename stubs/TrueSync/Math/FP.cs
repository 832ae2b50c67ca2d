// Replacement for Photon TrueSync's FP: a deterministic 64-bit fixed-point number with 32 fractional bits.
// The arithmetic is integer only (saturating on overflow); floating point appears only in conversions.
using System;
using System.Globalization;

namespace TrueSync
{
    [Serializable]
    public struct FP
    {
        private const int FractionalBits = 32;
        private const long OneRaw = 1L << FractionalBits;
        private const long FractionMask = OneRaw - 1;

        // The raw value, kept under this name because game data and converters carry it.
        public long _serializedValue;

        public static readonly FP Zero = new FP(0L);
        public static readonly FP _0 = new FP(0L);
        public static readonly FP One = new FP(OneRaw);
        public static readonly FP Half = new FP(OneRaw >> 1);
        public static readonly FP Epsilon = new FP(1L);
        public static readonly FP MinValue = new FP(long.MinValue);
        public static readonly FP MaxValue = new FP(long.MaxValue);

        internal static readonly FP Pi = new FP(13493037705L);
        internal static readonly FP PiOver2 = new FP(6746518852L);
        internal static readonly FP TwoPi = new FP(26986075409L);
        internal static readonly FP Deg2Rad = new FP(74961321L);

        private FP(long rawValue)
        {
            _serializedValue = rawValue;
        }

        public long RawValue
        {
            get { return _serializedValue; }
        }

        public static FP FromRaw(long rawValue)
        {
            return new FP(rawValue);
        }

        public float AsFloat()
        {
            return (float)this;
        }

        public int AsInt()
        {
            return (int)this;
        }

        public static FP Floor(FP value)
        {
            return new FP(value._serializedValue & ~FractionMask);
        }

        public static FP Ceiling(FP value)
        {
            bool hasFraction = (value._serializedValue & FractionMask) != 0;
            return hasFraction ? Floor(value) + One : value;
        }

        public static FP Abs(FP value)
        {
            if (value._serializedValue == long.MinValue)
            {
                return MaxValue;
            }

            return new FP(value._serializedValue < 0 ? -value._serializedValue : value._serializedValue);
        }

        public static int Sign(FP value)
        {
            return value._serializedValue < 0 ? -1 : value._serializedValue > 0 ? 1 : 0;
        }

        // Square root by the bitwise integer method on the raw value shifted to 64 fractional bits.
        internal static FP Sqrt(FP value)
        {
            if (value._serializedValue < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(value), "Negative value passed to Sqrt");
            }

            UInt128 operand = (UInt128)(ulong)value._serializedValue << FractionalBits;
            UInt128 result = 0;
            UInt128 bit = (UInt128)1 << 126;
            while (bit > operand)
            {
                bit >>= 2;
            }

            while (bit != 0)
            {
                if (operand >= result + bit)
                {
                    operand -= result + bit;
                    result = (result >> 1) + bit;
                }
                else
                {
                    result >>= 1;
                }

                bit >>= 2;
            }

            return new FP((long)(ulong)result);
        }

        private static FP Saturate(Int128 raw)
        {
            if (raw > long.MaxValue)
            {
                return MaxValue;
            }

            if (raw < long.MinValue)
            {
                return MinValue;
            }

            return new FP((long)raw);
        }

        public static FP operator +(FP a, FP b)
        {
            return Saturate((Int128)a._serializedValue + b._serializedValue);
        }

        public static FP operator -(FP a, FP b)
        {
            return Saturate((Int128)a._serializedValue - b._serializedValue);
        }

        public static FP operator -(FP value)
        {
            return Saturate(-(Int128)value._serializedValue);
        }

        public static FP operator *(FP a, FP b)
        {
            return Saturate(((Int128)a._serializedValue * b._serializedValue) >> FractionalBits);
        }

        public static FP operator /(FP a, FP b)
        {
            if (b._serializedValue == 0)
            {
                throw new DivideByZeroException();
            }

            return Saturate(((Int128)a._serializedValue << FractionalBits) / b._serializedValue);
        }

        public static FP operator %(FP a, FP b)
        {
            if (b._serializedValue == -1)
            {
                return Zero;
            }

            return new FP(a._serializedValue % b._serializedValue);
        }

        public static bool operator ==(FP a, FP b)
        {
            return a._serializedValue == b._serializedValue;
        }

        public static bool operator !=(FP a, FP b)
        {
            return a._serializedValue != b._serializedValue;
        }

        public static bool operator <(FP a, FP b)
        {
            return a._serializedValue < b._serializedValue;
        }

        public static bool operator >(FP a, FP b)
        {
            return a._serializedValue > b._serializedValue;
        }

        public static bool operator <=(FP a, FP b)
        {
            return a._serializedValue <= b._serializedValue;
        }

        public static bool operator >=(FP a, FP b)
        {
            return a._serializedValue >= b._serializedValue;
        }

        public static implicit operator FP(int value)
        {
            return new FP((long)value << FractionalBits);
        }

        public static implicit operator FP(long value)
        {
            return Saturate((Int128)value << FractionalBits);
        }

        public static implicit operator FP(float value)
        {
            return FromDouble(value);
        }

        public static implicit operator FP(double value)
        {
            return FromDouble(value);
        }

        public static explicit operator FP(decimal value)
        {
            return new FP((long)Math.Round(value * OneRaw));
        }

        public static explicit operator int(FP value)
        {
            return (int)(value._serializedValue >> FractionalBits);
        }

        public static explicit operator long(FP value)
        {
            return value._serializedValue >> FractionalBits;
        }

        public static explicit operator float(FP value)
        {
            return (float)((double)value._serializedValue / OneRaw);
        }

        public static explicit operator double(FP value)
        {
            return (double)value._serializedValue / OneRaw;
        }

        public static explicit operator decimal(FP value)
        {
            return (decimal)value._serializedValue / OneRaw;
        }

        private static FP FromDouble(double value)
        {
            double raw = Math.Round(value * OneRaw);
            if (raw >= long.MaxValue)
            {
                return MaxValue;
            }

            if (raw <= long.MinValue)
            {
                return MinValue;
            }

            return new FP((long)raw);
        }

        public override bool Equals(object obj)
        {
            return obj is FP other && _serializedValue == other._serializedValue;
        }

        public override int GetHashCode()
        {
            return _serializedValue.GetHashCode();
        }

        public override string ToString()
        {
            return ((float)this).ToString(CultureInfo.InvariantCulture);
        }
    }
}
