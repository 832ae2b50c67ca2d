/*
 * Chooses how a rotation rate is measured: degrees per pixel or rounds per screen.
 */
namespace TaltaTix.UI
{
    public enum RotationRateType
    {
        DegreesPerPixel,
        RoundPerScreen,
    }
}
