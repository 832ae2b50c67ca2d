/*
 * Position and rotation pair passed between camera providers and the controller; Default, zero
 * position with identity rotation, means no offset.
 */
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public struct TransformData
    {
        public static readonly TransformData Default = new TransformData(Vector3.zero, Quaternion.identity);

        public Vector3 Position;
        public Quaternion Rotation;

        public TransformData(Vector3 position, Quaternion rotation)
        {
            this.Position = position;
            this.Rotation = rotation;
        }
    }
}
