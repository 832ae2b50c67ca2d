/*
 * Chooses a gravity model; Linear is zero and so it is the default.
 */
namespace TrueSync.Physics2D
{
    public enum GravityType
    {
        Linear,
        DistanceSquared
    }
}
