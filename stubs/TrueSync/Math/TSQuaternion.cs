// Replacement for Photon TrueSync's TSQuaternion: a rotation quaternion of FP (angles in degrees, Unity's conventions).
using System;

namespace TrueSync
{
    [Serializable]
    public struct TSQuaternion
    {
        public FP x;
        public FP y;
        public FP z;
        public FP w;

        public static readonly TSQuaternion identity = new TSQuaternion(FP.Zero, FP.Zero, FP.Zero, FP.One);

        /// <summary>
        /// Photon TrueSync's TSQuaternion has a public four-component constructor; here it is
        /// private, so callers build one with identity, Euler, AngleAxis, the product or the public
        /// fields.
        /// </summary>
        private TSQuaternion(FP x, FP y, FP z, FP w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        // Rotation about z, then x, then y, as Unity applies Euler angles.
        public static TSQuaternion Euler(FP x, FP y, FP z)
        {
            TSQuaternion aboutX = AngleAxis(x, new TSVector(FP.One, FP.Zero, FP.Zero));
            TSQuaternion aboutY = AngleAxis(y, TSVector.up);
            TSQuaternion aboutZ = AngleAxis(z, new TSVector(FP.Zero, FP.Zero, FP.One));
            return aboutY * aboutX * aboutZ;
        }

        public static TSQuaternion AngleAxis(FP angle, TSVector axis)
        {
            FP length = FP.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (length == FP.Zero)
            {
                return identity;
            }

            FP halfAngle = angle * FP.Deg2Rad * FP.Half;
            FP scale = FixedTrig.Sin(halfAngle) / length;
            return new TSQuaternion(axis.x * scale, axis.y * scale, axis.z * scale, FixedTrig.Cos(halfAngle));
        }

        public static TSQuaternion operator *(TSQuaternion a, TSQuaternion b)
        {
            return new TSQuaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ", " + w + ")";
        }
    }
}
