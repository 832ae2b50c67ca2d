/*
 * Defines the set_equipment_lock backend request for one item of a player's equipment. Its result
 * returns that item, so the caller can read the lock state the server settled on.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.EquipmentManagement.Requests
{
    public class SetEquipmentLock : GameRequest
    {
        public SetEquipmentLock(string playerID, string equipmentID, bool isLocked, Action<Response> responseCallback) : base(responseCallback)
        {
            AddParameter("player_id", playerID);
            AddParameter("equipment_database_id", equipmentID);
            // The flag is sent as the string "1" for locked or "0" for unlocked.
            AddParameter("lock_status", (isLocked ? 1 : 0).ToString());
        }

        public override Type ModelDataType => typeof(SetEquipmentLockResult);
        public override string ActionName => "set_equipment_lock";
    }

    public class SetEquipmentLockResult : ResponseData
    {
        [Newtonsoft.Json.JsonProperty("equipment")]
        public PlayerEquipment equipment;
    }
}
