/*
 * Feeds a list of player equipment into a pooled curved grid. Each cell that gets built rents an
 * equipment holder, and every holder's click is passed on through the single EquipmentClicked
 * event. SetItems has to come first, because cells read the stored list by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI.Optimize;
using UnityEngine;

namespace TaltaTix.Hope.UI.Equipment
{
	public class EquipmentGridRenderer : CurveGridRenderer
	{
		public event Action<PlayerEquipment, EquipmentSlotType> EquipmentClicked;
		private IEnumerable<PlayerEquipment> equipments;

		public void SetItems(IEnumerable<PlayerEquipment> equipments)
		{
			Clear();
			
			this.equipments = equipments;

			AddItems(ItemPrefabRect.height, equipments.Count());
			InitContentSizeAndPosition();
		}

		/// <summary>
		/// Maps a cell to a list position as row times Columns plus column. For example, row 2,
		/// column 1 with 4 columns gives index 9.
		/// </summary>
		protected override RectTransform CreateGridContent(VerticalPooledRenderer.RowInfo rowInfo, int columnIndex, object payload)
		{
			var equipmentHolderBuffered = RentItem<EquipmentHolderPoolObject>();
			var itemRect = equipmentHolderBuffered.transform as RectTransform;
			var itemIndex = rowInfo.Index * Columns + columnIndex;

			EquipmentHolder eqHolder = equipmentHolderBuffered.EquipmentHolderObject;
			eqHolder.IsShowEquippedIcon = true;
			eqHolder.IsShowComparisonLabel = true;
			eqHolder.IsShowNewEquipmentIcon = true;
			eqHolder.SetNewIconType(EquipmentHolder.NewIconType.PerEquipment);
			eqHolder.SetPlayerEquipment(equipments.ElementAt(itemIndex));
			eqHolder.EquipmentClicked += OnEquipmentClicked;

			return itemRect;
		}

		protected override void RemoveGridContent(RectTransform item)
		{
			var equipmentHolderBuffered = GetRentedItem<EquipmentHolderPoolObject>(item);
			// Unhooked before the holder goes back to the pool, so a rented-again holder does not
			// raise the click twice.
			equipmentHolderBuffered.EquipmentHolderObject.EquipmentClicked -= OnEquipmentClicked;
			ReturnItem(item);
		}

		private void OnEquipmentClicked(PlayerEquipment equipment, EquipmentSlotType slot)
		{
			if (EquipmentClicked == null)
				return;

			EquipmentClicked(equipment, slot);
		}
	}
}
