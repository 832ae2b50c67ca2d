/*
 * Holds one preset's slot-to-equipment map, loaded from EquipmentInventory.GetEquipmentsInPreset
 * and owned by an EquipmentManager. Local edits (add, remove, switch) mark it dirty with the Unity
 * time of the change and raise PresetUpdated, which the manager relays to its own listeners.
 * UpdateEquipment reloads the map from the inventory and clears the dirty flag.
 */
using TaltaTix.Hope.UserAuthentication;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.EquipmentManagement
{
    public class EquipmentPreset
    {
        public readonly int EquipmentPresetID;
        /// <summary>
        /// True after any local edit, and false after construction or UpdateEquipment.
        /// </summary>
        public bool IsDirty { get; private set; }

        /// <summary>
        /// Time.time in seconds at the last local edit; stays 0 until the first edit.
        /// </summary>
        public float LastModifyTime { get; private set; }

        private EquipmentManager equipmentManager;
        private Dictionary<EquipmentSlotType, PlayerEquipment> equipments;

        public EquipmentPreset(EquipmentManager equipmentManager, int equipmentPresetID)
        {
            EquipmentPresetID = equipmentPresetID;
            this.equipmentManager = equipmentManager;
            equipments = equipmentManager.Inventory.GetEquipmentsInPreset(equipmentPresetID);
            IsDirty = false;
        }

        public event Action<EquipmentPreset> PresetUpdated;

        /// <summary>
        /// Only for a slot that is still empty, since Dictionary.Add throws if the slot is already
        /// taken.
        /// </summary>
        public void AddEquipment(PlayerEquipment equipment)
        {
            Debug.Assert(equipment != null);
            Debug.Assert(!equipments.ContainsKey(equipment.GetSlotType()));

            equipments.Add(equipment.GetSlotType(), equipment);

            MarkDirty();
            PresetUpdated?.Invoke(this);
        }

        /// <summary>
        /// Removes by slot type, so whatever fills that slot is removed, even a different item.
        /// </summary>
        public void RemoveEquipment(PlayerEquipment equipment)
        {
            Debug.Assert(equipment != null);
            Debug.Assert(equipments.ContainsKey(equipment.GetSlotType()));

            equipments.Remove(equipment.GetSlotType());

            MarkDirty();
            PresetUpdated?.Invoke(this);
        }

        /// <summary>
        /// Replaces the item in an existing slot; the assert expects every slot to be filled
        /// already.
        /// </summary>
        public void SwitchEquipment(PlayerEquipment equipmentToEquip)
        {
            Debug.Assert(equipmentToEquip != null, "Equipping null equipment not allowed");
            Debug.Assert(equipments.ContainsKey(equipmentToEquip.GetSlotType()),
                "Equipment slots should never be empty");

            equipments[equipmentToEquip.GetSlotType()] = equipmentToEquip;

            MarkDirty();
            PresetUpdated?.Invoke(this);
        }

        public void UpdateEquipment()
        {
            // Clears the old map before taking a fresh one from the inventory.
            equipments.Clear();
            equipments = equipmentManager.Inventory.GetEquipmentsInPreset(EquipmentPresetID);
            IsDirty = false;
            PresetUpdated?.Invoke(this);
        }

        public PlayerEquipment GetEquipmentBySlot(EquipmentSlotType slotType)
        {
            return equipments.ContainsKey(slotType) ? equipments[slotType] : null;
        }

        /// <summary>
        /// True when the item is the one in its slot, compared with ==; an empty preset always
        /// gives false.
        /// </summary>
        public bool HasEquipment(PlayerEquipment equipment)
        {
            return equipments.Count>0 && GetEquipmentBySlot(equipment.GetSlotType()) == equipment;
        }

        public HashSet<string> GetEquipmentIDs()
        {
            HashSet<string> equipmentIDs = new HashSet<string>();
            foreach (KeyValuePair<EquipmentSlotType, PlayerEquipment> equipmentPair in equipments)
            {
                equipmentIDs.Add(equipmentPair.Value.EquipmentDbId);
            }

            return equipmentIDs;
        }

        /// <summary>
        /// Returns a live view of the map's values, not a copy.
        /// </summary>
        public IEnumerable<PlayerEquipment> GetPlayerEquipments()
        {
            return equipments.Values;
        }

        private void MarkDirty()
        {
            IsDirty = true;
            LastModifyTime = Time.time;
        }
    }
}
