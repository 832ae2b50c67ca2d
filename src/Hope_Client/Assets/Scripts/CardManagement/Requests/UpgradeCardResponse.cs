/*
 * Reply model for upgrade_card, read from JSON: the updated user, the upgraded card and any loot
 * boxes awarded, which CardRequestManager applies to local state.
 */
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Backend;
using Newtonsoft.Json;

namespace TaltaTix.Hope.CardManagement.Requests {
    public class UpgradeCardResponse : ResponseData {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }

        [JsonProperty("card")]
        public PlayerCard UpgradedCard { get; private set; }

        [JsonProperty("loot_box")]
        public PlayerLootBox[] RewardLootBoxes { get; private set; }
    }
}
