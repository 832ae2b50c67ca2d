namespace TaltaTix.Hope.Utilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// Makes the first character of the string lowercase.
        /// </summary>
        public static string ToLowerFirstCharacter(this string value)
        {
            // Null is returned as is; ToLowerInvariant keeps the result independent of the current
            // culture.
            if (!string.IsNullOrEmpty(value))
                value = char.ToLowerInvariant(value[0]) + value.Substring(1);
            
            return value;
        }
    }
}
