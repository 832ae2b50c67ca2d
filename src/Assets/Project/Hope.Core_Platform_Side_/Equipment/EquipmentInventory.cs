/*
 * Holds the player's equipment list taken from PlayerData and answers lookups over it by database
 * ID, slot, weapon type or preset, and for items still flagged as new. Removing an item drops it
 * from the list and flags it as removed, and EquipmentManager checks that flag before marking
 * items seen. GetEquipmentsInPreset turns the preset table in PlayerData into a slot-to-equipment
 * map, which each EquipmentPreset uses as its starting contents.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using System.Linq;

namespace TaltaTix.Hope.EquipmentManagement
{
    public class EquipmentInventory
    {
        /// <summary>
        /// Taken from playerData.Equipments at construction; every lookup and removal here works on
        /// this list.
        /// </summary>
        public List<PlayerEquipment> AllEquipments;
        private readonly PlayerData playerData;

        public event Action EquipmentAdded;
        public event Action EquipmentRemoved;

        public EquipmentInventory(PlayerData playerData)
        {
            AllEquipments = playerData.Equipments;
            this.playerData = playerData;
        }

        /// <summary>
        /// Linear scan that returns the first entry whose EquipmentDbId matches, or null when none
        /// does.
        /// </summary>
        public PlayerEquipment GetEquipmentById(string equipmentID)
        {
            foreach (PlayerEquipment equipment in AllEquipments)
            {
                if (equipment.EquipmentDbId == equipmentID)
                {
                    return equipment;
                }
            }

            return null;
        }

        /// <summary>
        /// Overwrites every entry with the same EquipmentDbId; if none matches, the list is left
        /// unchanged and the new item is not added.
        /// </summary>
        public void ReplaceEquipment(PlayerEquipment equipment)
        {
            for (int i = 0; i < AllEquipments.Count; i++)
            {
                if (AllEquipments[i].EquipmentDbId == equipment.EquipmentDbId)
                {
                    AllEquipments[i] = equipment;
                }
            }
        }

        /// <summary>
        /// Removes each ID in turn; IDs that are not in the list are skipped without error.
        /// </summary>
        public void RemoveEquipments(string[] equipmentDbIds)
        {
            for (int i = 0; i < equipmentDbIds.Length; i++)
            {
                RemoveEquipment(equipmentDbIds[i]);
            }
        }

        /// <summary>
        /// Removes only the first match and calls SetRemovedFromPlayer on it, so code still holding
        /// the object can tell it is gone; returns null when the ID is absent.
        /// </summary>
        public PlayerEquipment RemoveEquipment(string equipmentDbId)
        {
            PlayerEquipment removedEquipment =
                AllEquipments.Find(x => x.EquipmentDbId == equipmentDbId);
            if (removedEquipment != null)
            {
                AllEquipments.Remove(removedEquipment);
                removedEquipment.SetRemovedFromPlayer();
            }

            return removedEquipment;
        }


        /// <summary>
        /// Returns a new list, so callers can change it without touching the inventory.
        /// </summary>
        public IEnumerable<PlayerEquipment> GetEquipmentBySlot(EquipmentSlotType slotType)
        {
            Debug.Assert(AllEquipments != null);

            List<PlayerEquipment> result = new List<PlayerEquipment>();
            foreach (PlayerEquipment playerEquipment in AllEquipments)
            {
                if (playerEquipment.GetSlotType() == slotType)
                {
                    result.Add(playerEquipment);
                }
            }

            return result;
        }

        public PlayerEquipment GetAnyWeaponOfType(WeaponType weaponType)
        {
            PlayerEquipment result = null;
            foreach (PlayerEquipment playerEquipment in AllEquipments)
            {
                // The slot check runs first, so weapon game data is only read for weapon-slot
                // items; the method returns the first match, or null.
                if (playerEquipment.GetSlotType() == EquipmentSlotType.Weapon 
                    && playerEquipment.GetGameData<GameDataEquipmentWeapon>().WeaponType == weaponType)
                {
                    result = playerEquipment;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a slot-to-equipment map from the preset's stored database IDs. IDs with no
        /// matching inventory item are left out, and two matched items with the same slot type make
        /// Dictionary.Add throw.
        /// </summary>
        public Dictionary<EquipmentSlotType, PlayerEquipment> GetEquipmentsInPreset(int equipmentPresetID)
        {
            Dictionary<EquipmentSlotType, PlayerEquipment> equipments =
                new Dictionary<EquipmentSlotType, PlayerEquipment>();

            Debug.Assert(playerData.EquipmentPresets.ContainsKey(equipmentPresetID));

            EquipmentPresetElement[] equipmentPresetElements = null;
            if (playerData.EquipmentPresets.ContainsKey(equipmentPresetID))
            {
                equipmentPresetElements =
                    playerData.EquipmentPresets[equipmentPresetID];
            }

            HashSet<string> presetEquipmentID = new HashSet<string>();
            if (equipmentPresetElements != null)
            {
                foreach (EquipmentPresetElement presetElement in equipmentPresetElements)
                {
                    presetEquipmentID.Add(presetElement.EquipmentDbId);
                }
            }

            foreach (PlayerEquipment playerEquipment in AllEquipments)
            {
                if (presetEquipmentID.Contains(playerEquipment.EquipmentDbId))
                {
                    equipments.Add(playerEquipment.GetSlotType(), playerEquipment);

                    // Stops early once every preset element has been matched, for example after 4
                    // matches in a 4-element preset.
                    if (equipments.Count == equipmentPresetElements.Length)
                    {
                        // no need to iterate over the rest
                        break;
                    }
                }
            }

            return equipments;
        }

        public bool HasNewEquipmentBySlotType(EquipmentSlotType slotType)
        {
            return AllEquipments.Any(x => x.GetSlotType() == slotType && x.IsNew);
        }

        /// <summary>
        /// Skips items that are no longer new and items whose weapon game data is null, instead of
        /// checking the slot type.
        /// </summary>
        public bool HasNewEquipmentByWeaponType(WeaponType weaponType)
        {
            foreach (PlayerEquipment playerEquipment in AllEquipments)
            {
                if (!playerEquipment.IsNew)
                {
                    continue;
                }

                GameDataEquipmentWeapon weaponData = playerEquipment.GetGameData<GameDataEquipmentWeapon>();
                if (weaponData != null && weaponData.WeaponType == weaponType)
                {
                    return true;
                }
            }

            return false;
        }

        public List<PlayerEquipment> GetEquipments()
        {
            return playerData.Equipments;
        }
        
        
    }
}
