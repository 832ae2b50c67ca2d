/*
 * Counts new inventory items for the badge: cards not yet seen, except those whose weapon type the
 * preset manager reports as locked, plus equipment flagged as new. Every cards and equipment item
 * found is added into one total.
 */
using System.Collections.Generic;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class InventoryUINotification : BaseUINotification
    {
        public override int GetNotificationCount()
        {
            // Locked types are gathered first, so each card needs only a list lookup instead of a
            // preset manager query.
            List<WeaponType> lockedWeaponTypes = new List<WeaponType>();
            
            foreach (WeaponType weaponType in TAStringEnum<WeaponType>.Members)
            {
                if (CurrentPlayer.PresetManager.IsWeaponTypeLocked(weaponType))
                {
                    lockedWeaponTypes.Add(weaponType);
                }
            }
            
            int count = 0;
            foreach(PlayerCard card in CurrentPlayer.CardManager.Inventory.GetCards())
            {
                // An unseen card of a locked weapon type is left out, so the badge does not point
                // at cards the player cannot use yet.
                if(!card.IsSeen() && !lockedWeaponTypes.Contains(card.GetGameData().WeaponType))
                {
                    count++;
                }
            }
            foreach(PlayerEquipment equipment in CurrentPlayer.EquipmentManager.Inventory.GetEquipments())
            {
                if (equipment.IsNew)
                {
                    count++;
                }
            }
            
            return count;
        }
    }
}
