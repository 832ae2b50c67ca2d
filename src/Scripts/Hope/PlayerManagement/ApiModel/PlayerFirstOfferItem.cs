/*
 * Maps one first-offer purchase record from JSON: the purchase id and the buying player's id.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerFirstOfferItem
    {
        [JsonProperty("purchase_id")]
        public string PurchaseID { get; private set; }

        [JsonProperty("player_id")]
        public string PlayerID { get; private set; }
    }
}
