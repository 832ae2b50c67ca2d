/*
 * Names the four units a perk value can be expressed in, as string-keyed enumeration entries.
 */
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PerkValueType : TAStringEnum<PerkValueType>
    {
        public PerkValueType(string value) : base(value)
        {

        }

        /// <summary>
        /// Returns the underlying string, e.g. "card_level" for CardLevel.
        /// </summary>
        public string GetName()
        {
            return Value;
        }

        #region Items Types

        public static readonly PerkValueType Percent = new PerkValueType("percent");
        public static readonly PerkValueType CardLevel = new PerkValueType("card_level");
        public static readonly PerkValueType Second = new PerkValueType("second");
        public static readonly PerkValueType Number = new PerkValueType("number");
        #endregion
    }
}
