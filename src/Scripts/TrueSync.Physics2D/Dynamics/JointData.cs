/*
 * Numbers joint types explicitly, so each type keeps a fixed value even if the list is reordered.
 */
namespace TrueSync.Physics2D
{
    /// <summary>
    /// Joint types
    /// </summary>
    public enum JointType
    {
        Unknown = 0,
        Revolute = 1,
        Prismatic = 2,
        Distance = 3,
        Pulley = 4,
        Gear = 5,
        Wheel = 6,
        Weld = 7,
        Friction = 8,
        Rope = 9,
        Motor = 10,
        Angle = 11,

        //Custom
        FixedMouse = 12,
        /// <summary>
        /// The fixed joint variants continue after FixedMouse (12) without gaps, up to
        /// FixedFriction at 18.
        /// </summary>
        FixedRevolute = 13,
        FixedDistance = 14,
        FixedLine = 15,
        FixedPrismatic = 16,
        FixedAngle = 17,
        FixedFriction = 18,
    }
}
