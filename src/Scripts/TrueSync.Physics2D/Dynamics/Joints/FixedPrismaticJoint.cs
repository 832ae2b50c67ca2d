/*
 * Names the states of a joint limit: inactive, at the lower bound, at the upper bound, or equal.
 */
namespace TrueSync.Physics2D
{
    public enum LimitState
    {
        Inactive,
        AtLower,
        AtUpper,
        Equal,
    }
}
