/*
 * Shows one equipment slot's inventory as a sorted, scrollable grid. Tab toggles pick the slot, a
 * sort button picks the order, and stats and avatar panels sit alongside. OnCreated wires up the
 * grid, Awake sets up the panels, and Start builds the slot-to-tab map. SetPresetID has to run
 * before a weapon tab is shown, because the weapon filter reads presetInfo. Every refresh goes
 * through DisplayEquipments(slotType), which pins the equipped item first, filters, sorts and
 * fills the grid; new items seen are marked when the dialog closes.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.PresetManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Equipment;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Equipment
{
	public class EquipmentDialog : BaseDialog
	{
		private const EquipmentSlotType defaultSlotType = EquipmentSlotType.Helmet;

		[SerializeField]
		[NotNull]
		private EquipmentGridRenderer gridRenderer;
		[SerializeField]
		private EquipmentTabToggle[] equipmentTabToggles;
		[SerializeField]
		private SortLoopButton sortButton;
		[SerializeField]
		private InventoryAvatarRenderer avatarRenderer;
		[SerializeField]
		private StatsPanel statsPanel;
		[SerializeField]
		private Text amountOfSlotsField;
		[SerializeField]
		[NotNull]
		private PrefabPlaceholder curvePlaceholder;
		[SerializeField]
		private InventoryPresetInfoPanel presetInfoPanel;
		[SerializeField]
		private Text equipmentTitle;

		/// <summary>
		/// Start turns on the tab whose slot matches this value, so a slot set through
		/// SetEquipmentTab before Start becomes the opening tab.
		/// </summary>
		private EquipmentSlotType currentSlotType = EquipmentSlotType.Helmet;
		private List<EquipmentHolder> equipmentsHolder = new List<EquipmentHolder>();
		/// <summary>
		/// Stays null until Start builds it from the serialized toggles. Two toggles with the same
		/// slot type would make Add throw there.
		/// </summary>
		private Dictionary<EquipmentSlotType, EquipmentTabToggle> slotTypeToEquipmentTabToggle;
		private int presetID;
		/// <summary>
		/// Holds only the new items from the most recently displayed list, because each display
		/// clears it. OnClosed passes these to MarkEquipmentsSeen.
		/// </summary>
		private HashSet<PlayerEquipment> seenNewEquipments = new HashSet<PlayerEquipment>();
		private PresetInfo presetInfo;
		private UICurve curve;

		public override DialogLayer GetDialogLayer
		{
			get
			{
				return DialogLayer.Normal;
			}
		}

		/// <summary>
		/// Each comparison puts the larger value first by comparing the second argument against the
		/// first. The lookup in DisplayEquipments throws for a sort type that has no entry here.
		/// </summary>
		private readonly Dictionary<SortLoopButton.SortType, Comparison<PlayerEquipment>> sortTypeComparisonFunction =
			new Dictionary<SortLoopButton.SortType, Comparison<PlayerEquipment>>()
			{
				{ SortLoopButton.SortType.Rarity, SortByRarity },
				{ SortLoopButton.SortType.Level, SortByLevel },
				{ SortLoopButton.SortType.Enhanced, SortByEnhanced }
			};

		/// <summary>
		/// Undoes the subscriptions made in Awake and OnCreated before saving presets and marking
		/// the collected new items as seen.
		/// </summary>
		protected override void OnClosed()
		{
			CurrentPlayer.EquipmentManager.PresetUpdated -= OnPresetUpdated;
			CurrentPlayer.Data.EquipmentsChanged -= RefreshDisplayEquipments;
			gridRenderer.EquipmentClicked -= OnEquipmentClicked;

			CurrentPlayer.PresetManager.SaveDirtyPresets(true);
			CurrentPlayer.EquipmentManager.MarkEquipmentsSeen(seenNewEquipments);
		}

		protected override void OnCreated()
		{
			base.OnCreated();

			curve = curvePlaceholder.Instantiate<UICurve>();
			gridRenderer.Init(curve);
			gridRenderer.EquipmentClicked += OnEquipmentClicked;
			CurrentPlayer.Data.EquipmentsChanged += RefreshDisplayEquipments;
		}

		public void SetPresetID(int presetID)
		{
			this.presetID = presetID;
			presetInfo = CurrentPlayer.PresetManager.GetPresetInfo(presetID);
			presetInfoPanel.SetupEquipmentInventoryPresetInfo(presetInfo);
			UpdateStatsPanel();
		}

		public void SetEquipmentTab(EquipmentSlotType equipmentSlotType)
		{
			currentSlotType = equipmentSlotType;

			// Before Start has built the map, only currentSlotType is recorded, and Start then
			// turns on the matching toggle.
			if (slotTypeToEquipmentTabToggle != null)
				slotTypeToEquipmentTabToggle[equipmentSlotType].isOn = true;
		}

		public EquipmentHolder GetEquipmentHolderById(string equipmentId)
		{
			return equipmentsHolder.Find(x => x.PlayerEquipment.GameDataID == equipmentId);
		}

		private void Awake()
		{
            statsPanel.Init(CurrentPlayer.Data.User.Level);
            avatarRenderer.Init();
			avatarRenderer.gameObject.SetActive(true);
			sortButton.SortTypeChanged += OnSortTypeChanged;
			CurrentPlayer.EquipmentManager.PresetUpdated += OnPresetUpdated;
		}

		private void Start()
        {
            sortButton.SetTargetSound(Sound.SoundIDs.TabSwitch);

			slotTypeToEquipmentTabToggle = new Dictionary<EquipmentSlotType, EquipmentTabToggle>();

			foreach (var equipmentTab in equipmentTabToggles)
			{
				slotTypeToEquipmentTabToggle.Add(equipmentTab.SlotType, equipmentTab);
				equipmentTab.TabButtonClicked += OnEquipmentTabChanged;

				// The title is set directly here. If turning the toggle on raises
				// TabButtonClicked, OnEquipmentTabChanged sees the same slot and does nothing.
				if (equipmentTab.SlotType == currentSlotType)
				{
					equipmentTab.isOn = true;
					equipmentTitle.text = equipmentTab.GetTabName();
				}
			}
		}

		private void UpdateStatsPanel()
		{
			EquipmentPreset equipmentPreset = CurrentPlayer.EquipmentManager.GetEquipmentPreset(presetID);
			statsPanel.SetEquipments(equipmentPreset.GetPlayerEquipments());
		}

		private void RefreshDisplayEquipments()
		{
			DisplayEquipments(currentSlotType);
		}

		private void OnEquipmentClicked(PlayerEquipment obj, EquipmentSlotType slotType)
		{
			var dialog = DialogManager.Instance.Factory.Create<EquipmentInfoDialog>();
			dialog.SetEquipmentInfo(obj, presetID);
			DialogManager.Instance.ShowDialog(dialog);
        }

		private void OnEquipmentTabChanged(EquipmentSlotType slotType)
		{
			if (currentSlotType != slotType)
			{
				Singleton<SoundManager>.Instance.Play(Sound.SoundIDs.TabSwitch.Path);
				currentSlotType = slotType;
				equipmentTitle.text = slotTypeToEquipmentTabToggle[currentSlotType].GetTabName();
				RefreshDisplayEquipments();
			}
		}

		private void OnSortTypeChanged(SortLoopButton.SortType sortType)
		{
			RefreshDisplayEquipments();
		}

		/// <summary>
		/// Orders by rarity, then level, then Stats, each highest first. For example, rarity 3
		/// against 2 gives 2.CompareTo(3), which is negative, so the rarity 3 item comes first.
		/// </summary>
		private static int SortByRarity(PlayerEquipment e1, PlayerEquipment e2)
		{
			var gd1 = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEquipmentByPlayerEquipment(e1);
			var gd2 = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEquipmentByPlayerEquipment(e2);

			if (gd1.Rarity == gd2.Rarity)
			{
				if (e1.Level == e2.Level)
				{
					return e2.Stats.CompareTo(e1.Stats);
				}
				else
				{
					return e2.Level.CompareTo(e1.Level);
				}
			}
			else
			{
				return gd2.Rarity.CompareTo(gd1.Rarity);
			}
		}

		/// <summary>
		/// Orders like SortByRarity but with level as the first key: the higher level comes first,
		/// then the higher rarity, then the higher Stats.
		/// </summary>
		private static int SortByLevel(PlayerEquipment e1, PlayerEquipment e2)
		{
			var gd1 = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEquipmentByPlayerEquipment(e1);
			var gd2 = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEquipmentByPlayerEquipment(e2);

			if (e1.Level == e2.Level)
			{
				if (gd1.Rarity == gd2.Rarity)
				{
					return e2.Stats.CompareTo(e1.Stats);
				}
				else
				{
					return gd2.Rarity.CompareTo(gd1.Rarity);
				}
			}
			else
			{
				return e2.Level.CompareTo(e1.Level);
			}
		}

		/// <summary>
		/// Enhanced items go before unenhanced ones. Items with the same enhanced state fall back
		/// to the rarity order.
		/// </summary>
		private static int SortByEnhanced(PlayerEquipment e1, PlayerEquipment e2)
		{

			if (e1.IsEnhanced == e2.IsEnhanced)
			{
				return SortByRarity(e1, e2);
			}
			else
			{
				if (e1.IsEnhanced)
				{
					return -1;
				}
				else if (e2.IsEnhanced)
				{
					return 1;
				}
			}

			return e2.Stats.CompareTo(e1.Stats);
		}

		/// <summary>
		/// Builds the display list in a fixed order: pull out the equipped item, filter weapons,
		/// sort, then put the equipped item back at the front. Reordering these steps would let the
		/// sort or the filter move or drop the pinned item.
		/// </summary>
		private void DisplayEquipments(EquipmentSlotType slotType)
		{
			var curEquipments = CurrentPlayer.EquipmentManager.Inventory.GetEquipmentBySlot(slotType).ToList();
			PlayerEquipment equippedPE = null;
			var activePreset = CurrentPlayer.EquipmentManager.GetActivePreset();

			for (int i = 0; i < curEquipments.Count; i++)
			{
				// Equipped status is checked against the player's active preset, not the preset
				// selected by presetID. The break pins only the first match.
				if (activePreset.HasEquipment(curEquipments[i]))
				{
					equippedPE = curEquipments[i];
					curEquipments.RemoveAt(i);
					break;
				}
			}

			// Weapons show only when their WeaponType matches the preset's, which needs presetInfo
			// from SetPresetID. The equipped weapon was removed from the list earlier, so it skips
			// this filter.
			if (slotType == EquipmentSlotType.Weapon)
			{
				List<PlayerEquipment> filteredEquipments = new List<PlayerEquipment>();

				foreach (var equipment in curEquipments)
				{
					var weapon = equipment.GetGameData<GameDataEquipmentWeapon>();

					if (weapon.WeaponType == presetInfo.WeaponType)
					{
						filteredEquipments.Add(equipment);
					}
				}
				curEquipments = filteredEquipments;
			}

			curEquipments.Sort(sortTypeComparisonFunction[sortButton.CurrentSortType]);

			if (equippedPE != null)
			{
				// Inserted after sorting so the equipped item sits at index 0 whatever sort is
				// chosen.
				curEquipments.Insert(0, equippedPE);
			}

			DisplayEquipments(curEquipments);
		}

		private void DisplayEquipments(List<PlayerEquipment> equipments)
		{
			// Cleared so that switching tabs marks only the last shown slot's new items.
			seenNewEquipments.Clear();

			foreach (var equipment in equipments)
			{
				if (equipment.IsNew)
					seenNewEquipments.Add(equipment);
			}
			// The grid keeps this list and reads items from it by index as cells are created.
			gridRenderer.SetItems(equipments);
		}

		/// <summary>
		/// A preset change can change which item is equipped and the summed stats, so both the grid
		/// and the stats panel are rebuilt.
		/// </summary>
		private void OnPresetUpdated(EquipmentPreset equipmentPreset)
		{
			RefreshDisplayEquipments();
			UpdateStatsPanel();
		}

		protected override void OnActive()
		{
			base.OnActive();
			avatarRenderer.UpdateAvatarModel(CurrentPlayer.PresetManager.ActivePresetID);
			// Subscribed here and removed in OnInactive, so the slot count only follows user data
			// changes while the dialog is active.
			CurrentPlayer.Data.UserDataChanged += OnUserDataChanged;
			RefreshSlotsAmount();
			RefreshDisplayEquipments();
		}

		protected override void OnInactive()
		{
            base.OnInactive();
            avatarRenderer.ReturnAvatarToPool();
            CurrentPlayer.Data.UserDataChanged -= OnUserDataChanged;
		}

		private void OnUserDataChanged()
		{
			RefreshSlotsAmount();
		}

		private void RefreshSlotsAmount()
		{
			// Shows used over capacity; for example, 12 used of 50 gives "12 / 50".
			amountOfSlotsField.text = CurrentPlayer.EquipmentManager.GetInventoryUsedSpace() + " / " + CurrentPlayer.EquipmentManager.GetInventoryCapacity();
		}
	}
}
