/*
 * Lists four social platform identifiers, numbered 0 to 3 in declaration order.
 */
namespace TaltaTix.SocialMedia
{
    public enum PlatformType {
        Facebook,
        Line,
        Twitter,
        HotNow
    }
}
