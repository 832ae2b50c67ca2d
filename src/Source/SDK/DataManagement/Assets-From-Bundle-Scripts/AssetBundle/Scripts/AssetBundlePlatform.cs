/*
 * Names the iOS and Android bundle platform strings; GetPlatformString returns the Android value
 * on every platform.
 */
namespace TaltaTix.AssetBundle
{
    public static class AssetBundlePlatform
    {
        public const string IOS = "ios";
        public const string Android = "android";

        public static string GetPlatformString()
        {
            return Android;
        }
    }
}
