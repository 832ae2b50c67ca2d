namespace TrueSync.Physics2D
{
    /// <summary>
    /// Returned by value, so the caller's copy never aliases another.
    /// </summary>
    public struct DistanceOutput
    {
        public TSVector2 PointA; // closest point on shapeA
        public TSVector2 PointB; // closest point on shapeB
        public FP Distance;
        public int Iterations; // number of GJK iterations used
    }
}
