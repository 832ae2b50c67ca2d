// Replacement for Photon TrueSync's TSMatrix: a 3x3 rotation matrix of FP, made from a quaternion.
namespace TrueSync
{
    public struct TSMatrix
    {
        internal FP M11, M12, M13;
        internal FP M21, M22, M23;
        internal FP M31, M32, M33;

        // Rows laid out for row vectors (TSVector.Transform), so that the result is the vector rotated by the quaternion.
        public static TSMatrix CreateFromQuaternion(TSQuaternion quaternion)
        {
            FP two = 2;
            FP xx = quaternion.x * quaternion.x;
            FP yy = quaternion.y * quaternion.y;
            FP zz = quaternion.z * quaternion.z;
            FP xy = quaternion.x * quaternion.y;
            FP xz = quaternion.x * quaternion.z;
            FP yz = quaternion.y * quaternion.z;
            FP wx = quaternion.w * quaternion.x;
            FP wy = quaternion.w * quaternion.y;
            FP wz = quaternion.w * quaternion.z;

            TSMatrix result;
            result.M11 = FP.One - two * (yy + zz);
            result.M12 = two * (xy + wz);
            result.M13 = two * (xz - wy);
            result.M21 = two * (xy - wz);
            result.M22 = FP.One - two * (xx + zz);
            result.M23 = two * (yz + wx);
            result.M31 = two * (xz + wy);
            result.M32 = two * (yz - wx);
            result.M33 = FP.One - two * (xx + yy);
            return result;
        }
    }
}
