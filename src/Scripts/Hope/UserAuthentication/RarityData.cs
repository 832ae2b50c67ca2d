/*
 * Selects between regular and large card sprite sizes; Regular is zero.
 */
namespace TaltaTix.Hope.UserAuthentication
{
    public enum CardSpriteSize
    {
        Regular,
        Large,
    }
}
