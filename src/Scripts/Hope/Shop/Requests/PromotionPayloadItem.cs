/*
 * Holds one promotion's JSON payload: localization keys that are turned into display text, a
 * background image URL, a title color string, and optional reward parts (cards with counts,
 * equipment and loot box ID lists, currency amounts, a first-time extra and a reward ID). Fields
 * missing from the JSON stay null, and the Has methods and GetColor read that state.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Localization;
using UnityEngine;

namespace TaltaTix.Hope.Shop
{
    public class PromotionPayloadItem
    {
        /// <summary>
        /// Newtonsoft fills these private fields because they carry JsonProperty, so only the
        /// localized text is exposed.
        /// </summary>
        [JsonProperty("description")]
        string descriptionLocalizationKey = null;

        [JsonProperty("deal_text_key")]
        string dealTypeLocalizationKey = null;

        [JsonProperty("title_text_key")]
        string titleLocalizationKey = null;

        [JsonProperty("subtitle_text_key")]
        string subtitleLocalizationKey = null;

        #region Public Properties
        /// <summary>
        /// This is Purchase offer deal type description
        /// </summary>
        public string DealTypeText => dealTypeLocalizationKey == null ? null : dealTypeLocalizationKey.Get();
        /// <summary>
        /// Each text property localizes its key again on every read and returns null when the JSON
        /// had no key.
        /// </summary>
        public string TitleText => titleLocalizationKey == null ? null : titleLocalizationKey.Get();
        public string SubtitleText => subtitleLocalizationKey == null ? null : subtitleLocalizationKey.Get();
        public string DescriptionText => descriptionLocalizationKey == null ? null : descriptionLocalizationKey.Get();

        [JsonProperty("background_image_url")]
        public string BackgroundImageURL { get; private set; }

        [JsonProperty("title_color")]
        public string TitleColor { get; private set; }

        [JsonProperty("cards")]
        public Dictionary<string, int> Cards { get; private set; }

        [JsonProperty("equipment")]
        public List<string> Equipment { get; private set; }

        [JsonProperty("lootboxes")]
        public List<string> Lootboxes { get; private set; }

        [JsonProperty("soft_currency")]
        public int? SoftCurrency { get; private set; }

        [JsonProperty("hard_currency")]
        public int? HardCurrency { get; private set; }

        [JsonProperty("first_time_extra")]
        public int? FirstTimeExtra { get; private set; }

        [JsonProperty("reward_id")]
        public string RewardID { get; private set; }
        #endregion
        public bool HasItems()
        {
            // True as soon as any of the three collections exists, even if empty: a payload with
            // "cards": {} and nothing else gives true.
            return Equipment != null || Lootboxes != null || Cards != null;
        }

        public bool HasHardCurrency()
        {
            // A hard_currency of 0 still counts, since only a missing field leaves the nullable
            // value null.
            return HardCurrency != null;
        }

        public bool HasSoftCurrency()
        {
            return SoftCurrency != null;
        }

        public Color GetColor()
        {
            // TryParseHtmlString accepts forms such as "#RRGGBB" or color names; when parsing
            // fails, an assertion is logged and white is returned.
            if (!ColorUtility.TryParseHtmlString(TitleColor, out var outColor))
            {
                Debug.LogAssertion($"color code is not valid : {TitleColor}");
                outColor = Color.white;
            }
            return outColor;
        }
    }
}
