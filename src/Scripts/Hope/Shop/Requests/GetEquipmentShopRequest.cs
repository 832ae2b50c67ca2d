/*
 * Builds the get_equipment_shop request with the player ID as player_id and GetEquipmentShopModel
 * as the reply type, whose entries pair an item ID with a bought flag.
 */
using System;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.Shop
{
    public class GetEquipmentShopRequest : GameRequest
    {
        public struct Params
        {
            public string PlayerId;
        }

        public override Type ModelDataType => typeof(GetEquipmentShopModel);

        public override string ActionName => "get_equipment_shop";

        public GetEquipmentShopRequest(Params args, Action<Response> responseCallback) 
            : base(responseCallback)
        {
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerId), "PlayerId must be set!!");
            AddParameter("player_id", args.PlayerId);
        }

    }
}
