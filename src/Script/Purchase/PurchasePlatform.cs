/*
 * Names the store platforms as lowercase strings. GetPlatformString always returns Google, so
 * request building always takes the Android path.
 */
namespace TaltaTix.Purchase
{
    public static class PurchasePlatform
    {
        public const string Apple = "apple";
        public const string Google = "google";
        public const string Windows = "windows";
        public const string Amazon = "amazon";
        public const string Unknown = "unknown";

        public static string GetPlatformString()
        {
            return Google;
        }
    }
}
