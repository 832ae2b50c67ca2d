/*
 * Builds the purchase_card request from a player ID and a game-data card ID, sent as player_id and
 * card_code. The reply, PurchaseCardResponse, carries the updated user and the card the player now
 * owns.
 */
using System;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.Shop.Requests
{
    public class PurchaseCardRequest : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public string GameDataCardID;
        }

        public PurchaseCardRequest (Params args, Action<Response> response) : base(response)
        {
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID cannot be null or empty");
            Debug.Assert(!string.IsNullOrEmpty(args.GameDataCardID), "CardID cannot be null or empty");
            AddParameter("player_id", args.PlayerID);
            // The card ID travels under card_code, so the server field name differs from the
            // Params member.
            AddParameter("card_code", args.GameDataCardID);
        }

        public override Type ModelDataType => typeof(PurchaseCardResponse);

        public override string ActionName => "purchase_card";
    }

    public class PurchaseCardResponse : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }

        [JsonProperty("card")]
        public PlayerCard PurchasedCard { get; private set; }
    }
}
