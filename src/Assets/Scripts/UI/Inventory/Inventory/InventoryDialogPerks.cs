/*
 * Shows perks for the equipment manager's active preset, with one item per equipment slot type.
 * Items are created on the first refresh and updated in place after that, each resized to fit its
 * perks.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.PlayerManagement;
using UnityEngine;
using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Inventory
{
	/// <summary>
	/// InventoryDialogPerks
	/// </summary>
	public class InventoryDialogPerks : MonoBehaviour
	{

#pragma warning disable 0649
		[SerializeField] InventoryDialogPerksItem itemPrefab;
		[SerializeField] RectTransform itemsContainer;
#pragma warning restore 0649

		Dictionary<EquipmentSlotType, InventoryDialogPerksItem> dictItem;

		/// <summary>
		/// Scrolls the container back to the top by zeroing its local y, then builds or updates the
		/// items. Later refreshes index every enum value, so each slot type needs an item.
		/// </summary>
		public void RefreshUI()
		{
			Vector3 position = itemsContainer.localPosition;
			position.y = 0f;
			itemsContainer.localPosition = position;

			EquipmentPreset equipmentPreset = CurrentPlayer.EquipmentManager.GetActivePreset();
			if (dictItem == null)
			{
				InitItem(equipmentPreset);
			}
			else
			{
				foreach (EquipmentSlotType slotType in Enum.GetValues(typeof(EquipmentSlotType)))
				{
					dictItem[slotType].SetData(equipmentPreset.GetEquipmentBySlot(slotType));
					dictItem[slotType].SetPerksContainerSize();
				}
			}
		}

		private void InitItem(EquipmentPreset equipmentPreset)
		{
			dictItem = new Dictionary<EquipmentSlotType, InventoryDialogPerksItem>();
			foreach (EquipmentSlotType slotType in Enum.GetValues(typeof(EquipmentSlotType)))
			{
				CreateItem(equipmentPreset.GetEquipmentBySlot(slotType));
			}
		}

		private void CreateItem(PlayerEquipment playerEquipment)
		{
			InventoryDialogPerksItem item = Instantiate(itemPrefab);
			item.GetComponent<RectTransform>().SetParent(itemsContainer, false);
			item.SetData(playerEquipment);
			// Items are keyed by the equipment's own slot type, so GetEquipmentBySlot must return
			// non-null equipment whose slot matches. A repeated slot makes Add throw.
			dictItem.Add(playerEquipment.GetSlotType(), item);
			item.SetPerksContainerSize();
		}
	}
}
