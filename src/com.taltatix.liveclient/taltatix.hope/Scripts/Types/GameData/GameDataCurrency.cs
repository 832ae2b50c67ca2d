/*
 * Describes one currency entry read from JSON: its ID, its names and localization keys, and three
 * sprite names. Each getter appends the matching sprite name to the shared CurrencyIcons folder
 * and loads the sprite through the ResourceManager singleton. As a result, the JSON holds bare
 * asset names rather than full paths.
 */
using Newtonsoft.Json;
using UnityEngine;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class GameDataCurrency
    {
        /// <summary>
        /// This folder prefix ends in a slash and is joined directly to a sprite name. If the name
        /// is null, the result is just the folder path.
        /// </summary>
        public const string path = "AssetBundles/UI/Common/CurrencyIcons/";

        //Data
        [JsonProperty("currency_id")]                       public CurrencyID CurrencyID { get; private set; }
        [JsonProperty("currency_name")]                     public string CurrencyName { get; private set; }
        [JsonProperty("currency_sprite")]                   public string CurrencySprite { get; private set; }
        [JsonProperty("lootbox_sprite")]                    public string LootBoxCurrencySprite { get; private set; }
        [JsonProperty("tournament_sprite")]                 public string TournamentRewardCurrencySprite { get; private set; }
        [JsonProperty("localization_name")]                 public string LocalizationName { get; private set; }
        [JsonProperty("localization_name_small")]           public string LocalizationNameSmall { get; private set; }

        public Sprite GetCurrencySprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(path + CurrencySprite);
        }

        public Sprite GetLootBoxCurrencySprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(path + LootBoxCurrencySprite);
        }

        public Sprite GetTournamentRewardCurrencySprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(path + TournamentRewardCurrencySprite);
        }
    }
}
