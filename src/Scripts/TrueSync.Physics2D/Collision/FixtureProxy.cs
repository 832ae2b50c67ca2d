/*
 * Ties a fixture and its child index to an AABB and an integer proxy ID.
 */
namespace TrueSync.Physics2D
{
    public struct FixtureProxy
    {
        public AABB AABB;
        public Fixture Fixture;
        public int ChildIndex;
        public int ProxyId;
    }
}
