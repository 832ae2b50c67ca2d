using TrueSync;
//Turn off the warnings about plugging uninitialized variables from within this file
#pragma warning disable 0170

namespace TrueSync.Physics2D
{
    /// <summary>
    /// A manifold for two touching convex shapes.
    /// </summary>
    public struct Manifold
    {
        public TSVector2 LocalNormal;
        public TSVector2 LocalPoint;
        public int PointCount;
        public FixedArray2<ManifoldPoint> Points;
        public ManifoldType Type;
    }

    /// <summary>
    /// Circles is 0, so a default Manifold has Type Circles.
    /// </summary>
    public enum ManifoldType
    {
        Circles,
        FaceA,
        FaceB
    }

    /// <summary>
    /// Struct fields start at zero, so a fresh point has no stored impulse.
    /// </summary>
    public struct ManifoldPoint
    {
        /// <summary>
        /// local position of the contact point in bodyA
        /// </summary>
        public TSVector2 LocalPoint;
        /// <summary>
        /// the non-penetration impulse
        /// </summary>
        public FP NormalImpulse;
        /// <summary>
        /// the friction impulse
        /// </summary>
        public FP TangentImpulse;
        public ContactID Id;
    }
}
