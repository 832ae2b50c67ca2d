/*
 * Pairs a 2D vertex position with a ContactID.
 */
using TrueSync;

namespace TrueSync.Physics2D
{
    public struct ClipVertex
    {
        public TSVector2 V;
        public ContactID ID;
    }
}
