/*
 * Reply to opening a box. On top of RewardResponseData's user, cards and equipment, it adds card
 * rewards, soft currency duplicate entries and currency totals.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;

namespace TaltaTix.Hope.LootBox
{
	public class OpenLootBoxModel : RewardResponseData
    {
        [JsonProperty("cards_rewards")]
        public PlayerCard[] CardRewards { get; private set; }

        [JsonProperty("soft_currency_duplicates")]
        public LootBoxSoftCurrencyDuplicate[] SoftCurrencyDuplicates { get; private set; }

        [JsonProperty("hard_currency")]
        public long HardCurrency { get; private set; }

        [JsonProperty("soft_currency")]
        public long SoftCurrency { get; private set; }
    }

    /// <summary>
    /// One entry per card code, holding a soft currency amount and a card_amount_exceeded count.
    /// </summary>
    public class LootBoxSoftCurrencyDuplicate
    {
        [JsonProperty("card_code")]
        public string CardGameDataID { get; private set; }

        [JsonProperty("soft_currency")]
        public long SoftCurrency { get; private set; }

        [JsonProperty("card_amount_exceeded")]
        public int CardAmountExceeded { get; private set; }
    }
}
