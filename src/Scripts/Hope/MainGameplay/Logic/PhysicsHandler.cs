/*
 * Declares a flags enum of physics logic types; its only member is Explosion, bit one.
 */
using System;

namespace TrueSync.Physics2D
{
    [Flags]
    public enum PhysicsLogicType
    {
        Explosion = 0x01
    }
}
