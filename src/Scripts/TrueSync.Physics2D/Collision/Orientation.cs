/*
 * Names three orientation results: clockwise, counter-clockwise and collinear.
 */
namespace TrueSync.Physics2D
{
    internal enum Orientation
    {
        CW,
        CCW,
        Collinear,
    }
}
