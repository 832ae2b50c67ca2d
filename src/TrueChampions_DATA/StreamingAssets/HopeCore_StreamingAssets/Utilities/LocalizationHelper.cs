/*
 * Looks up a language's display name by building the key language/name/ plus the code, for example
 * language/name/en, and asking the LocalizationManager singleton for it.
 */
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Utilities
{
    public static class LocalizationHelper
    {
        public const string LanguageNameFormat = "language/name/{0}";

        public static string GetLanguageName(string languageCode)
        {
            return Singleton<TaltaTix.Localization.LocalizationManager>.Instance.GetLocalizedString(string.Format(LanguageNameFormat, languageCode), null, true);
        }
    }
}
