/*
 * Exchanges currency through the exchange_currency action. The player ID comes from
 * CurrentPlayer.Profile, and the caller passes a product ID. The reply model holds the updated
 * user and a first_offer entry, and its properties have public setters.
 */
using System;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.Shop
{
    public class PurchaseSoftCurrencyRequest : GameRequest
    {
        public PurchaseSoftCurrencyRequest(string productID, Action<Response> responseCallback)
            :base(responseCallback)
        {
            var playerID = CurrentPlayer.Profile.PlayerId;
            Debug.Assert(!string.IsNullOrEmpty(playerID), "PlayerID must be set!!");
            Debug.Assert(!string.IsNullOrEmpty(productID), "EmoteID must be set!!");
            AddParameter("player_id", playerID);
            // Sent as product_id exactly as the caller passed it, with no lookup or validation
            // beyond the logged assert.
            AddParameter("product_id", productID);
        }

        public override Type ModelDataType => typeof(PurchaseSoftCurrencyResponse);

        public override string ActionName => "exchange_currency";
    }

    public class PurchaseSoftCurrencyResponse : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; set; }

        [JsonProperty("first_offer")]
        public PlayerFirstOfferItem FirstOffer { get; set; }
    }
}
