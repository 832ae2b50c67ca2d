/*
 * Builds the get_emote_shop request, sending the player ID from Params as player_id.
 * GetEmoteShopModel is declared as the reply type, and its items are plain emote ID strings.
 */
using System;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.Shop
{
    public class GetEmoteShopRequest : GameRequest
    {
        public struct Params
        {
            public string PlayerId;
        }

        public override Type ModelDataType => typeof(GetEmoteShopModel);

        public override string ActionName => "get_emote_shop";

        public GetEmoteShopRequest(Params args, Action<Response> responseCallback) 
            : base(responseCallback)
        {
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerId), "PlayerId must be set!!");
            AddParameter("player_id", args.PlayerId);
        }

    }
}
