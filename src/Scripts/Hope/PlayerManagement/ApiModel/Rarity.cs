/*
 * Defines item rarities as string enums with a numeric level, display colors and localization
 * keys, plus a serializable wrapper. Rarities sort by level through CompareTo, from Common at 0 to
 * Legendary at 3. The color and name helpers feed rich-text labels.
 */
using System;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
    [Serializable]
    public class SerializableRarity : SerializableStringEnum<Rarity>
    {
        public SerializableRarity(TAStringEnum stringEnum) : base(stringEnum) { }
        /// <summary>
        /// Both conversions pass null through instead of wrapping or unwrapping it.
        /// </summary>
        public static implicit operator Rarity(SerializableRarity serializable) { return serializable != null ? serializable.ToEnum() : null; }
        public static implicit operator SerializableRarity(Rarity nonSerialize) { return nonSerialize != null ? new SerializableRarity(nonSerialize) : null; }
    }

    public class Rarity : TAStringEnum<Rarity>, IComparable
    {
        /// <summary>
        /// Ordering key used by CompareTo; a higher level sorts later.
        /// </summary>
        public readonly int RarityLevel;
        public readonly string RarityColorText; // Color code e.g. #RRGGBB
        public readonly string RarityIncreaseColorText; // Color code e.g. #RRGGBB
        private readonly string localizationName;
        private readonly string localizationSmallName;

        public static readonly Rarity Common = new Rarity("Common", 0, "#dceeef", "#ffffff", "common/misc/rarity-common", "common/misc/rarity-common-small");
        public static readonly Rarity Uncommon = new Rarity("Uncommon", 1, "#ee8b8b", "#4de474", "common/misc/rarity-uncommon", "common/misc/rarity-uncommon-small");
        public static readonly Rarity Rare = new Rarity("Rare", 2, "#9fc6ee", "#00aeef", "common/misc/rarity-rare", "common/misc/rarity-rare-small");
        public static readonly Rarity Legendary = new Rarity("Legendary", 3, "#eae297", "#ddbfff", "common/misc/rarity-legendary", "common/misc/rarity-legendary-small");

        private Rarity(string value, int rarityLevel, string rarityColor, string rarityIncreaseColor, string localizationName, string localizationSmallName) : base(value)
        {
            this.RarityLevel = rarityLevel;
            this.RarityColorText = rarityColor;
            this.RarityIncreaseColorText = rarityIncreaseColor;
            this.localizationName = localizationName;
            this.localizationSmallName = localizationSmallName;
        }

        /// <summary>
        /// Null sorts below every rarity, and any object that is not a Rarity throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            Rarity other = obj as Rarity;
            if (other != null)
                return RarityLevel.CompareTo(other.RarityLevel);
            else
                throw new ArgumentException("Object is not Rarity");
        }

        /// <summary>
        /// The localization key is resolved through Get() on each call.
        /// </summary>
        public string GetName()
        {
            return localizationName.Get();
        }

        public string GetSmallName()
        {
            return localizationSmallName.Get();
        }

        /// <summary>
        /// Builds a rich-text tag; for example, Rare gives
        /// &lt;color="#9fc6ee"&gt;name&lt;/color&gt;, or the increase color when isStatIncrease is
        /// true.
        /// </summary>
        public string GetNameWithColor(bool isStatIncrease = false)
        {
            return string.Format("<color=\"{0}\">{1}</color>", GetColorCode(isStatIncrease), GetName());
        }

        public string GetColorCode(bool isStatIncrease = false)
        {
            return isStatIncrease ? RarityIncreaseColorText : RarityColorText;
        }

        /// <summary>
        /// Parses the chosen hex code with Unity's HTML color parser; a failed parse trips the
        /// debug assertion.
        /// </summary>
        public Color GetColor(bool isStatIncrease = false)
        {
            string code = GetColorCode(isStatIncrease);
            Color result = Color.white;

            bool success = ColorUtility.TryParseHtmlString(code, out result);
            Debug.Assert(success, $"Cannot parse this color code to Color: {code}");

            return result;
        }

    }
}
