using System;
using System.Runtime.InteropServices;

namespace TrueSync.Physics2D
{
    /// <summary>
    /// Explicit layout puts the four bytes at offsets 0 to 3, four bytes in total.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct ContactFeature
    {
        [NonSerialized, FieldOffset(0)]
        public byte IndexA; // Feature index on collidePolygon

        [NonSerialized, FieldOffset(1)]
        public byte IndexB; // Feature index on PolygonB

        [NonSerialized, FieldOffset(2)]
        public byte TypeA; // The feature type on polygonA

        [NonSerialized, FieldOffset(3)]
        public byte TypeB; // The feature type on polygonB
    }

    /// <summary>
    /// Backed by byte, so a value fits TypeA or TypeB with a cast.
    /// </summary>
    internal enum ContactFeatureType : byte
    {
        Vertex = 0,
        Face = 1,
    }
}
