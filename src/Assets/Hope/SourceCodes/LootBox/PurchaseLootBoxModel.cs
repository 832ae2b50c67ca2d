/*
 * Reply to a loot box purchase. LootBoxManager updates the profile from User and then adds every
 * box in PlayerLootBoxes.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.LootBox
{
    public class PurchaseLootBoxModel : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }

        [JsonProperty("lootboxes")]
        public PlayerLootBox[] PlayerLootBoxes { get; private set; }
    }
}
