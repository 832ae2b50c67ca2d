namespace TaltaTix.Localization
{
    /// <summary>
    /// The source a localized text falls back to when its key has no text; callers pass none, so the key itself.
    /// </summary>
    public class LocalizationSourceData
    {
        public static implicit operator string(LocalizationSourceData sourceData)
        {
            return null;
        }
    }
}
