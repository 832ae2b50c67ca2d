/*
 * A tab toggle tied to one equipment slot type. It shows a selected marker while on and raises
 * TabButtonClicked with its slot when switched on.
 */
using System;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI;
using UnityEngine;

namespace TaltaTix.Hope.UI.Equipment
{
	public class EquipmentTabToggle : TAToggle
	{
		[SerializeField]
		private string tabNameLocalizeKey;
		[SerializeField]
		private EquipmentSlotType slotType;
		[SerializeField]
		private GameObject selected;

		public EquipmentSlotType SlotType
		{
			get { return slotType; }
			private set { slotType = value; }
		}

		public event Action<EquipmentSlotType> TabButtonClicked;

		protected override void Awake()
		{
			base.Awake();
			onValueChanged.AddListener(OnValueChanged);
            selected.SetActive(false);
        }

		public string GetTabName()
		{
			return tabNameLocalizeKey.Get();
		}

		private void OnValueChanged(bool isOn)
		{
			// Switching off raises nothing and only hides the marker.
			if(isOn && TabButtonClicked != null)
			{
				TabButtonClicked(slotType);
			}
            selected.SetActive(isOn);
        }
	}
}
