/*
 * Describes one emote read from JSON: its localization key, animation names and hard-currency
 * price. GetEmoteSprite builds the icon path by appending SpriteName to the private EmoteIcons
 * folder and loads it through the ResourceManager singleton.
 */
using Newtonsoft.Json;
using UnityEngine;

using TaltaTix.ResourceMamanagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class GameDataEmote
    {
        private const string assetPath = "AssetBundles/UI/Common/EmoteIcons/";

        //Data
        [JsonProperty("emote_id")]                      public string ID { get; private set; }
        [JsonProperty("localization_name")]             public string LocalizationName { get; private set; }
        [JsonProperty("animation_name")]                public string AnimationName { get; private set; }
        [JsonProperty("animation_state_name")]          public string AnimationStateName { get; private set; }
        [JsonProperty("sprite_name")]                   public string SpriteName { get; private set; }
        /// <summary>
        /// This is a long, so a price beyond int range is read without overflow.
        /// </summary>
        [JsonProperty("hard_currency_price")]           public long HardCurrencyPrice { get; private set; }

        public Sprite GetEmoteSprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(assetPath + SpriteName);
        }
    }
}
