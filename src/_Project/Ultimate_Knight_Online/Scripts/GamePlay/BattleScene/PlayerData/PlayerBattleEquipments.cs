/*
 * Stores a player's equipment array for battle and finds items by slot.
 */
using System;

using Newtonsoft.Json;

using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.Model
{
    [Serializable]
    public class PlayerBattleEquipments
    {
        public PlayerBattleEquipments()
        {
        }

        public PlayerBattleEquipments(PlayerEquipment[] equipments)
        {
            Equipments = equipments;
        }

        [JsonProperty]
        public PlayerEquipment[] Equipments { get; private set; }

        public PlayerEquipment GetEquipmentBySlot(EquipmentSlotType slot)
        {
            PlayerEquipment retVal = null;
            // Returns the first item whose slot matches, or null if none does. Equipments must be
            // non-null, since the loop reads it directly.
            foreach (var equipment in Equipments)
            {
                if (equipment.GetSlotType() == slot)
                {
                    retVal = equipment;
                    break;
                }
            }
            return retVal;
        }
    }
}
