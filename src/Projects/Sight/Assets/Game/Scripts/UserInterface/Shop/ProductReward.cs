/*
 * Backend response model for a product's reward, mapping snake_case JSON keys such as
 * hard_currency and first_time_extra to properties.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;

namespace TaltaTix.Hope.UI.Shop
{
    public class ProductReward: ResponseData
    {
        [JsonProperty("hard_currency")]
        public int HardCurrency { get; set; }
        [JsonProperty("reward_id")]
        public int RewardID { get; set; }
        [JsonProperty("first_time_extra")]
        public int FirstTimeExtra { get; set; }
        [JsonProperty("icon_path")]
        public string IconPath { get; set; }     
    }
}
