/*
 * Holds one soft currency shop item read from JSON: its name and description keys, hard currency
 * price, a single reward with its amount, and a first-time bonus.
 */
using Newtonsoft.Json;
namespace TaltaTix.Hope.UserAuthentication
{ 
    public class GameDataSoftCurrencyShop
    {
        [JsonProperty("item_id")]
        public string ItemID { get; private set; }

        [JsonProperty("item_name")]
        public string ItemName { get; private set; }

        [JsonProperty("item_desc")]
        public string ItemDesc { get; private set; }

        [JsonProperty("price_hard_currency")]
        public int Price { get; private set; }

        [JsonProperty("reward_1_id")]
        public string RewardID { get; private set; }

        [JsonProperty("reward_1_amount")]
        public int RewardAmount { get; private set; }

        [JsonProperty("first_time_extra")]
        public int FirstTimeExtra { get; private set; }

        /// <summary>
        /// Unlike the other properties, this setter is public, so callers may overwrite the icon
        /// path after loading.
        /// </summary>
        [JsonProperty("icon_path")]
        public string IconPath { get; set; }
    }
}
