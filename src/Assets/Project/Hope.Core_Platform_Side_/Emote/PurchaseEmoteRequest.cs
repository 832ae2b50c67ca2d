/*
 * Builds the backend request that adds an emote to the current player's inventory, sending the
 * player and emote IDs under the add_emote_to_player_inventory action. The reply is read as
 * PurchaseEmoteModel, and EmoteManager.PurchaseEmote adds its Emote to the inventory.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Backend;
using System;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Shop
{
    public class PurchaseEmoteModel : ResponseData
    {
        [Newtonsoft.Json.JsonProperty("emote")]
        public PlayerEmote Emote { get; private set; }
    }
    
    public class PurchaseEmoteRequest : GameRequest
    {
        public PurchaseEmoteRequest(string emoteID,Action<Response> responseCallback) : base(responseCallback)
        {
            string playerId = CurrentPlayer.Profile.PlayerId;
            AddParameter("player_id",playerId);
            AddParameter("emote_id",emoteID);
        }

        public override Type ModelDataType => typeof(PurchaseEmoteModel);
        public override string ActionName => "add_emote_to_player_inventory";
    }
}
