/*
 * Extends the reward response payload with loot boxes and a first-time offer, read from the
 * "lootboxes" and "first_offer" JSON keys.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Purchase
{
    public class StoreResponseModel : RewardResponseData
    {
        [JsonProperty("lootboxes")]
        public PlayerLootBox[] LootBoxes { get; private set; }

        [JsonProperty("first_offer")]
        public PlayerFirstOfferItem FirstTimeOffer { get; private set; }
    }
}
