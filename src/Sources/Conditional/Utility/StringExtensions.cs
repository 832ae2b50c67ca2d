/*
 * Gives any string a Get extension that looks the string up as a key through the shared
 * LocalizationManager and returns the localized text.
 */
using TaltaTix.Localization;
using TaltaTix.Utilities;

public static class LocalizationKeyExtension
{
    public static string Get(this string localizationKey, string defaultText = null, bool shouldPreprocess = true)
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedString(localizationKey, defaultText, shouldPreprocess);
    }
}
