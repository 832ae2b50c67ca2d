/*
 * Defines the upgrade_equipment backend request, which upgrades one target item by consuming the
 * items whose ids are listed. The result carries the updated user, the upgraded equipment and any
 * granted loot boxes, read from the user, equipment and loot_box JSON keys.
 * EquipmentRequestManager uses all three.
 */
using System;
using System.Linq;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using CurrentPlayer = TaltaTix.Hope.PlayerManagement.CurrentPlayer;

namespace TaltaTix.Hope.EquipmentManagement.Requests
{
    public class UpgradeEquipment : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public string TargetEquipmentId;
            public string[] EquipmentDbIds;
        }

        public override Type ModelDataType => typeof(UpgradeEquipmentResult);

        public override string ActionName => "upgrade_equipment";

        public UpgradeEquipment(Params param, Action<Response> responseCallback) : base(responseCallback)
        {
            // Any(x => true) is true when the array has at least one element, so an empty material
            // list logs this assertion.
            Debug.Assert(param.EquipmentDbIds.Any(x => true), "Please provide equipment db ids to mark");

            AddParameter("player_id", param.PlayerID);
            // The consumed ids go as a list under one key, and the target goes as a single id
            // under another.
            AddParameter("equipment_use_for_upgrade_ids", param.EquipmentDbIds);
            AddParameter("upgrade_equipment_id", param.TargetEquipmentId);
        }
    }

    public class UpgradeEquipmentResult : ResponseData
    {
        [Newtonsoft.Json.JsonProperty("user")]
        public HopeUser User;

        [Newtonsoft.Json.JsonProperty("equipment")]
        public PlayerEquipment Equipment;

        [Newtonsoft.Json.JsonProperty("loot_box")]
        public PlayerLootBox[] LootBoxes;
    }
}
