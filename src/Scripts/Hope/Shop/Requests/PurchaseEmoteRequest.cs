/*
 * Builds the purchase_emote request. The player ID comes from CurrentPlayer.Profile instead of
 * from the caller, so the current profile must be loaded before construction; only the emote ID is
 * passed in.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using UnityEngine;

namespace TaltaTix.Hope.Shop
{
    public class PurchaseEmoteRequest : GameRequest
    {
        public PurchaseEmoteRequest(string emoteID, Action<Response> responseCallback)
            :base(responseCallback)
        {
            var playerID = CurrentPlayer.Profile.PlayerId;
            Debug.Assert(!string.IsNullOrEmpty(playerID), "PlayerID must be set!!");
            Debug.Assert(!string.IsNullOrEmpty(emoteID), "EmoteID must be set!!");
            AddParameter("player_id", playerID);
            AddParameter("emote_id", emoteID);
        }

        public override Type ModelDataType => typeof(PurchaseEmoteModel);

        public override string ActionName => "purchase_emote";
    }
}
