/*
 * Builds the purchase_equipment request from Params, sending player_id and equipment_id. The reply
 * is read as PurchaseEquipmentModel, holding the new equipment and the updated user.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.Shop.Requests;
using UnityEngine;

namespace TaltaTix.Hope.Shop
{
    public class PurchaseEquipmentRequest : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public string EquipmentID;
        }

        public PurchaseEquipmentRequest(Params args, Action<Response> responseCallback)
            : base(responseCallback)
        {
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID must be set!!");
            AddParameter("player_id",args.PlayerID);
            // Each check sits just before its AddParameter, but a failed Unity Debug.Assert only
            // logs, so both parameters are added either way.
            Debug.Assert(!string.IsNullOrEmpty(args.EquipmentID), "EquipmentID must be set!!");
            AddParameter("equipment_id", args.EquipmentID);
        }

        public override Type ModelDataType => typeof(PurchaseEquipmentModel);

        public override string ActionName => "purchase_equipment";
    }
}
