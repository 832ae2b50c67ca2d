/*
 * Builds the get_card_shop server request for one player. The request sends only player_id, and
 * GetCardShopResponse is named as the model for its reply.
 */
using TaltaTix.Backend;
using TaltaTix.Hope.Shop.Requests; 
using UnityEngine;
using Newtonsoft.Json;
using TaltaTix.Hope.UserAuthentication; 
using System;
using UnityEngine.Assertions;
using static TaltaTix.Hope.Shop.GetEmoteShopRequest;

namespace TaltaTix.Hope.Shop.Requests
{
    public class GetCardShopRequest : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
        }

        public GetCardShopRequest (Params args, Action<Response> response) : base(response)
        {
            // Unity's Debug.Assert only logs a failure, so an empty PlayerID is still sent as
            // player_id.
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID cannot be null or empty");
            AddParameter("player_id", args.PlayerID);
        }

        public override Type ModelDataType => typeof(GetCardShopResponse);

        public override string ActionName => "get_card_shop";
    }
}
