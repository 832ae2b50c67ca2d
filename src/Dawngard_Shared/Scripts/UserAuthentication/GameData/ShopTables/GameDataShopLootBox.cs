/*
 * Holds one shop offer for loot boxes, read from JSON: a category, how many boxes it grants, and
 * its hard currency price.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary>
    /// in-app market
    /// </summary>
    public class GameDataShopLootBox
    {
        [JsonProperty("category")]
        public LootBoxCategory Category { get; private set; }

        [JsonProperty("loot_box_amount")]
        public long LootBoxAmount { get; private set; }

        [JsonProperty("price_hard_currency")]
        public long PriceHardCurrency { get; private set; }
    }
}
