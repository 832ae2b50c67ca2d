/*
 * Records an axis type, an edge index and a separation; Unknown is zero and so it is the default
 * type.
 */
namespace TrueSync.Physics2D
{
    public struct EPAxis
    {
        public EPAxisType Type;
        public int Index;
        public FP Separation;
    }

    public enum EPAxisType
    {
        Unknown,
        EdgeA,
        EdgeB
    }
}
