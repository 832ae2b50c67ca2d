/*
 * Defines the sell_equipment backend request, which sends the player id and one equipment id. Its
 * result carries only the updated user, taken from the user JSON key. The shown manager removes
 * the sold item from the inventory itself.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.EquipmentManagement.Requests
{
    public class SellEquipment : GameRequest
    {
        public SellEquipment(string playerID, string equipmentID, Action<Response> responseCallback) : base(responseCallback)
        {
            AddParameter("player_id", playerID);
            AddParameter("equipment_id", equipmentID);
        }

        public override Type ModelDataType => typeof(SellEquipmentResult);

        public override string ActionName => "sell_equipment";
    }

    public class SellEquipmentResult : ResponseData
    {
        [Newtonsoft.Json.JsonProperty("user")]
        public HopeUser User;
    }
}
