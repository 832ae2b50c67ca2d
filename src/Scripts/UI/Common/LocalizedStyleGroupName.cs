/*
 * Fixed style group names for localized text, covering header, medium and small sizes, a button
 * style and three large display sizes.
 */
namespace TaltaTix.Hope.UI.Common
{
    public class LocalizedStyleGroupName
    {
        public const string Header = "Header";

        public const string HeaderSmall = "Header Small";

        public const string Medium = "Medium";

        public const string Small = "Small";

        public const string SmallExtra = "Small Extra";

        public const string Button = "Button";

        public const string ExtraBig = "Extra Big";

        public const string SuperBig = "Super Big";

        public const string SpecialBig = "Special Big";
    }
}
