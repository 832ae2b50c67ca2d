// Replacement for Photon TrueSync's TSVector: a 3D vector of FP.
using System;

namespace TrueSync
{
    [Serializable]
    public struct TSVector
    {
        public FP x;
        public FP y;
        public FP z;

        public static readonly TSVector zero = new TSVector(FP.Zero, FP.Zero, FP.Zero);
        public static readonly TSVector up = new TSVector(FP.Zero, FP.One, FP.Zero);

        public TSVector(FP x, FP y, FP z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        // Row vector times matrix: the vector rotated by the matrix.
        public static TSVector Transform(TSVector position, TSMatrix matrix)
        {
            return new TSVector(
                position.x * matrix.M11 + position.y * matrix.M21 + position.z * matrix.M31,
                position.x * matrix.M12 + position.y * matrix.M22 + position.z * matrix.M32,
                position.x * matrix.M13 + position.y * matrix.M23 + position.z * matrix.M33);
        }

        public static TSVector operator +(TSVector a, TSVector b)
        {
            return new TSVector(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static TSVector operator -(TSVector a, TSVector b)
        {
            return new TSVector(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static bool operator ==(TSVector a, TSVector b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(TSVector a, TSVector b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is TSVector other && this == other;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }
}
