/*
 * Start-time condition that holds when the condition target's weapon slot holds a weapon whose
 * type equals the one in the condition parameters.
 */
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionWeaponType : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.Start;
        
        public override  bool IsConditionValid(PlayerPerk perk)
        {
            Debug.Assert(perk.Condition.Parameters != null, "PerkValidationParams is required for PerkConditionWeaponType");
            
            // Debug.Assert only reports, so this check keeps a missing parameter set from reaching
            // the Weapon read; the condition then fails.
            if (perk.Condition.Parameters == null)
            {
                return false;
            }
            
            PlayerEquipment weaponEquipment = perk.ConditionTarget.PlayerBattleData.Equipments.GetEquipmentBySlot(EquipmentSlotType.Weapon);
            GameDataEquipmentWeapon weaponData = weaponEquipment.GetGameData() as GameDataEquipmentWeapon;
            WeaponType expected = perk.Condition.Parameters.Weapon;
            WeaponType current = weaponData.WeaponType;
            
            return expected == current;
        }
    }
}
