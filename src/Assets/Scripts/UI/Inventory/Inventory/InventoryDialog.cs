/*
 * Main inventory dialog: it builds six equipment slot holders, wires up the preset toggles, the
 * card panel and the perk buttons, and keeps equipment, cards, stats, stamina and avatar in step
 * with the player's active preset. A toggle click starts a coroutine on the global starter, which
 * fades the card panel, repopulates presets and then calls ChangePresetTo. ChangePresetTo first
 * saves dirty presets and refuses the switch if the current preset is invalid. The same
 * save-and-validate step gates closing through IsCloseAllowed, and hasValidSaveForClosing records
 * whether it ran. OnCreated must run before OnActive, because the holders, their dictionary and
 * the event hooks are made there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.CardManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.PresetManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Equipment;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Utilities;
using TaltaTix.Sound;
using TaltaTix.UI.CardManagement;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Inventory
{
	public class InventoryDialog : TaltaTix.Dialog.BaseDialog, IClosingValidatable
	{
#pragma warning disable 0649
		[SerializeField] ResizeableGridLayout avatarEquipmentLeftColumn;
		[SerializeField] ResizeableGridLayout avatarEquipmentRightColumn;
		[SerializeField] EquipmentHolder equipmentHolderPrefab;
		[SerializeField] InventoryAvatarRenderer avatarRenderer;
		[SerializeField] PresetToggle[] presetToggles;
		[SerializeField] PresetWeaponTypeTogglesPanel presetTypeTogglesPanel;
		[SerializeField] CardPresetPanel presetPanel;
		[SerializeField] ResizeableGridLayout cardResizeableGrid;
		[SerializeField] StatsPanel statsPanel;
		[SerializeField] InventoryDialogPerks perks;
		[SerializeField] HopeButton showPerksButton;
		[SerializeField] HopeButton hidePerksButton;
		[SerializeField] HopeButton showEmote;
		[SerializeField] RectTransform panelCharacter;
		[SerializeField] RectTransform panelProfile;
		[SerializeField] RectTransform panelDeck;
		[SerializeField] RectTransform panelEquipmentPresets;
		[SerializeField] Text staminaAverageText;
		[SerializeField] Animator deckPanelAnimator;
#pragma warning restore 0649

		/// <summary>
		/// Raised after each ChangePresetTo that gets past validation, once the new preset's
		/// equipment, cards and avatar have been applied.
		/// </summary>
		public Action PresetChanged;
		public override DialogLayer GetDialogLayer {
			get {
				return DialogLayer.Normal;
			}
		}
		
		EquipmentHolder helmetHolder;
		EquipmentHolder waistArmorHolder;
		EquipmentHolder armArmorHolder;
		EquipmentHolder hipArmorHolder;
		EquipmentHolder footArmorHolder;
		EquipmentHolder weaponHolder;
		/// <summary>
		/// Built once in SetupEquipmentHolders. Seen-state events and SetEquipmentButtons use it to
		/// reach a holder by slot type.
		/// </summary>
		Dictionary<EquipmentSlotType, EquipmentHolder> slotTypeToEquipmentHolder;
		/// <summary>
		/// Set only by SaveDirtyPresetsForClosing and reset in OnCreated, so each opening must
		/// validate again before OnClosed.
		/// </summary>
		private bool hasValidSaveForClosing;
		int showingAvatarID;
		/// <summary>
		/// Stays false until the first OnActive completes, so new-card icons are cleared only on
		/// later activations.
		/// </summary>
		private bool isInitialized;
		/// <summary>
		/// Holds the last applied weapon type and sequence; toggle events that repeat these values
		/// are ignored.
		/// </summary>
		private WeaponType prevPresetType;
		private int prevPresetSequence;
		/// <summary>
		/// Handles to routines run on the global starter rather than on this dialog. They are
		/// stopped explicitly when a new selection arrives and on close.
		/// </summary>
		private Coroutine presetTypeChangedCoroutine;
		private Coroutine presetSequenceChangedCoroutine;

		/// <summary>
		/// Returns false when the active preset fails validation, in which case the
		/// validation-failed dialog is shown with no callback.
		/// </summary>
		public bool IsCloseAllowed()
		{
			return SaveDirtyPresetsForClosing();
		}

		public void DisableToggles(bool disable)
		{
			foreach (PresetToggle toggle in presetToggles)
			{
				toggle.interactable = !disable;
			}
		}

		protected override void OnCreated()
		{
			base.OnCreated();
			showingAvatarID = CurrentPlayer.PresetManager.ActivePresetID;
			statsPanel.Init(CurrentPlayer.Data.User.Level);
			SetupEquipmentHolders();
			avatarRenderer.Init();
			avatarRenderer.gameObject.SetActive(true);
			// The holders must exist before RegisterUIEvent subscribes to their click events.
			RegisterUIEvent();

			CurrentPlayer.EquipmentManager.EquipmentTypeSeenChanged += OnEquipmentTypeSeenChanged;

			hasValidSaveForClosing = false;
			// Presets are populated for the active ID before ActivePreset is read below to seed
			// the previous type and sequence.
			CurrentPlayer.PresetManager.PopulatePresets(CurrentPlayer.PresetManager.ActivePresetID);
			isInitialized = false;
			prevPresetType = CurrentPlayer.PresetManager.ActivePreset.WeaponType;
			prevPresetSequence = CurrentPlayer.PresetManager.ActivePreset.Sequence;

			MonoSingleton<HopeAnalytics>.Instance.Inventory.LogInventoryOpen();
		}

		protected override void OnClosed()
		{
			CurrentPlayer.EquipmentManager.EquipmentTypeSeenChanged -= OnEquipmentTypeSeenChanged;

			// Every closing path is expected to pass through IsCloseAllowed. If it did not, the
			// save and validation run here, and the close goes ahead whatever the result.
			Debug.Assert(hasValidSaveForClosing, "InventoryDialog closed without checking against SaveDirtyPresets function, possibly unhandled method of closing this dialog");
			if (!hasValidSaveForClosing)
				SaveDirtyPresetsForClosing();

			if (presetTypeChangedCoroutine != null)
			{
				GlobalCoroutineStarter.Instance.StopCoroutine(presetTypeChangedCoroutine);
				presetTypeChangedCoroutine = null;
			}

			if (presetSequenceChangedCoroutine != null)
			{
				GlobalCoroutineStarter.Instance.StopCoroutine(presetSequenceChangedCoroutine);
				presetSequenceChangedCoroutine = null;
			}

			CurrentPlayer.CardManager.SaveMarkCardsAsSeen();
		}

		public void ShowCardInventoryDialog()
		{
			CardInventoryDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CardInventoryDialog>();
			dialog.Init(CurrentPlayer.PresetManager.ActivePresetID);

			MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
		}

		public void ShowEmoteInventoryDialog()
		{
			EmoteInventoryDialog emoteDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<EmoteInventoryDialog>();
			MonoSingleton<DialogManager>.Instance.ShowDialog(emoteDialog);
		}

		public RectTransform GetPanelCharacter()
		{
			return panelCharacter;
		}

		public RectTransform GetPanelProfile()
		{
			return panelProfile;
		}

		public RectTransform GetPanelDeck()
		{
			return panelDeck;
		}

		public CardPresetPanel GetCardPresetPanel()
		{
			return presetPanel;
		}

		public Animator GetDeckPanelAnimator()
		{
			return deckPanelAnimator;
		}

		public PresetToggle GetPresetToggle(int id)
		{
			// Only the upper bound is asserted; a negative id fails at the array index instead.
			Debug.Assert(id < presetToggles.Length, "Wrong preset toggle id");
			return presetToggles[id];
		}

		public RectTransform GetPanelEquipmentPresets()
		{
			return panelEquipmentPresets;
		}

		public EquipmentHolder GetWeaponHolder()
		{
			return weaponHolder;
		}

		private void OnCardHolderClicked(CardHolder holder)
		{
			ShowCardInventoryDialog();
		}

		private void OnPresetSequenceChanged(int sequence)
		{
			// A toggle event for the sequence already applied is ignored, so it plays no sound and
			// causes no reload.
			if (sequence == prevPresetSequence)
			{
				return;
			}

			Singleton<SoundManager>.Instance.Play(SoundIDs.TabSwitch.Path, false, 1f);

			// A switch still waiting for its end-of-frame step is cancelled, so only the latest
			// selection gets applied.
			if (presetSequenceChangedCoroutine != null)
			{
				GlobalCoroutineStarter.Instance.StopCoroutine(presetSequenceChangedCoroutine);
				presetSequenceChangedCoroutine = null;
			}
			presetSequenceChangedCoroutine = GlobalCoroutineStarter.Instance.StartCoroutine(SequenceChangedRoutine(sequence));
		}

		IEnumerator SequenceChangedRoutine(int sequence)
		{
			presetPanel.PlayFadeInAnimation();
			// The fade-in starts first; the repopulation and preset change happen only after this
			// frame has rendered.
			yield return new WaitForEndOfFrame();

			WeaponType currentWeaponType = CurrentPlayer.PresetManager.ActivePreset.WeaponType;
			// Turns the sequence into a preset ID within the active weapon type. For example,
			// choosing sequence 2 gives the ID of that type's entry whose Sequence is 2.
			int presetID = CurrentPlayer.PresetManager.GetPresetInfosByWeaponType(currentWeaponType).Find(x => x.Sequence == sequence).ID;
			CurrentPlayer.PresetManager.PopulatePresets(presetID, CurrentPlayer.PresetManager.ActivePresetID);
			ChangePresetTo(presetID);

			prevPresetSequence = sequence;
		}

		private void OnPresetTypeChanged(WeaponType weaponType)
		{
			if (weaponType == prevPresetType)
			{
				return;
			}

			Singleton<SoundManager>.Instance.Play(SoundIDs.SwitchPreset.Path, false, 1f);

			if (presetTypeChangedCoroutine != null)
			{
				GlobalCoroutineStarter.Instance.StopCoroutine(presetTypeChangedCoroutine);
				presetTypeChangedCoroutine = null;
			}
			presetTypeChangedCoroutine = GlobalCoroutineStarter.Instance.StartCoroutine(PresetTypeChangedRoutine(weaponType));
		}

		IEnumerator PresetTypeChangedRoutine(WeaponType weaponType)
		{
			presetPanel.PlayFadeInAnimation();
			yield return new WaitForEndOfFrame();

			// A weapon type change picks that type's active sequence instead of a toggle choice;
			// GoToActivePreset then moves the sequence toggles to match.
			PresetInfo preset = CurrentPlayer.PresetManager.GetActiveSequenceByWeaponType(weaponType);
			int presetID = preset.ID;
			CurrentPlayer.PresetManager.PopulatePresets(presetID, CurrentPlayer.PresetManager.ActivePresetID);
			ChangePresetTo(presetID);

			presetTypeTogglesPanel.RefreshUI();
			GoToActivePreset();

			// Read back from the manager rather than taken from weaponType, because ChangePresetTo
			// may have refused the switch.
			prevPresetType = CurrentPlayer.PresetManager.ActivePreset.WeaponType;
		}

		void ChangePresetTo(int presetID)
		{
			int currentAvatarID = CurrentPlayer.PresetManager.ActivePresetID;
			// Leaving the current preset requires it to save and validate. On failure the dialog
			// is shown with GoToActivePreset as its callback, and the preset does not change.
			// Applying the same ID again skips this check.
			if (presetID != currentAvatarID && !SaveDirtyPresets(currentAvatarID, GoToActivePreset))
				return;

			CurrentPlayer.CardManager.SaveMarkCardsAsSeen();
			CurrentPlayer.PresetManager.SetActivePreset(presetID);
			// Equipment, cards and avatar are then redrawn from presetID.
			SetEquipmentsWithPresetID(presetID);
			SetCardButtons(presetID);
			avatarRenderer.UpdateAvatarModel(presetID);

			if (PresetChanged != null)
				PresetChanged();
		}

		void GoToActivePreset()
		{
			PresetInfo activeSequence = CurrentPlayer.PresetManager.ActivePreset;

			presetTypeTogglesPanel.RefreshUI();
			// Finds the toggle for the active sequence; isOn is written only when it differs from
			// that value.
			PresetToggle toggle = presetToggles.FirstOrDefault(t => t.SequenceID == activeSequence.Sequence);
			Debug.Assert(toggle != null, "Cannot find toggle of active preset");
			if (toggle != null && !toggle.isOn)
			{
				toggle.isOn = true;
			}
		}

		void Start()
		{
			// Card grid item's size ratio depend on number of cards, but can't be determine during build time if number of cards is changed
			List<CardHolder> cardHolders = presetPanel.GetAllCardHolders();
			Debug.Assert(cardHolders != null && cardHolders.Count > 0, "Card holder not exist");
			// The ratio comes from the first holder, so all card holders are assumed to share one
			// size. Both the assert and this index need at least one holder.
			cardResizeableGrid.SetItemSizeRatio(cardHolders[0].GetCardHolderSizeRatio());
			cardResizeableGrid.RefreshGridSize();

			foreach (CardHolder cardHolder in cardHolders)
			{
				cardHolder.DisplayEmptySlotMessage(false);
			}
		}

		void RefreshAverageStamina()
		{
			staminaAverageText.text = presetPanel.Preset.GetAverageStamina().ToString();
		}

		private bool SaveDirtyPresetsForClosing()
		{
			int activePresetID = CurrentPlayer.PresetManager.ActivePresetID;
			// Validates only the active preset and passes no fail callback.
			hasValidSaveForClosing = SaveDirtyPresets(activePresetID, null);
			return hasValidSaveForClosing;
		}

		private bool SaveDirtyPresets(int? validatingPresetID, Action failCallback)
		{
			// Dirty presets are saved before validation, so they are saved even when validation
			// then fails.
			CurrentPlayer.PresetManager.SaveDirtyPresets(true);
			bool isPresetValid;
			// A null ID validates all presets rather than one; both callers in this class pass an
			// ID.
			if (validatingPresetID == null)
				isPresetValid = CurrentPlayer.PresetManager.IsAllPresetValid();
			else
				isPresetValid = CurrentPlayer.PresetManager.IsPresetValid(validatingPresetID.Value);

			if (!isPresetValid)
			{
				PresetDialogHelper.ShowValidationFailedDialog(failCallback);
			}
			return isPresetValid;
		}

		#region Equipment Construction
		void SetupEquipmentHolders()
		{
			// Slots are square. Holders are appended in creation order: helmet, weapon and hip on
			// the left, waist, arm and foot on the right. Each grid is sized once all its children
			// exist.
			avatarEquipmentLeftColumn.SetItemSizeRatio(1f);
			avatarEquipmentRightColumn.SetItemSizeRatio(1f);
			helmetHolder = SetupEquipmentHolder(avatarEquipmentLeftColumn.transform, EquipmentSlotType.Helmet);
			weaponHolder = SetupEquipmentHolder(avatarEquipmentLeftColumn.transform, EquipmentSlotType.Weapon);
			hipArmorHolder = SetupEquipmentHolder(avatarEquipmentLeftColumn.transform, EquipmentSlotType.HipArmor);
			waistArmorHolder = SetupEquipmentHolder(avatarEquipmentRightColumn.transform, EquipmentSlotType.WaistArmor);
			armArmorHolder = SetupEquipmentHolder(avatarEquipmentRightColumn.transform, EquipmentSlotType.ArmArmor);
			footArmorHolder = SetupEquipmentHolder(avatarEquipmentRightColumn.transform, EquipmentSlotType.FootArmor);
			avatarEquipmentLeftColumn.RefreshGridSize();
			avatarEquipmentRightColumn.RefreshGridSize();

			slotTypeToEquipmentHolder = new Dictionary<EquipmentSlotType, EquipmentHolder>
			{
				{EquipmentSlotType.Helmet, helmetHolder},
				{EquipmentSlotType.WaistArmor, waistArmorHolder},
				{EquipmentSlotType.ArmArmor, armArmorHolder},
				{EquipmentSlotType.HipArmor, hipArmorHolder},
				{EquipmentSlotType.FootArmor, footArmorHolder},
				{EquipmentSlotType.Weapon, weaponHolder},
			};
		}

		EquipmentHolder SetupEquipmentHolder(Transform parent, EquipmentSlotType slotType)
		{
			EquipmentHolder equipmentHolder = Instantiate(equipmentHolderPrefab);
			// Passing false keeps the prefab's local layout values under the grid instead of
			// preserving its world position.
			equipmentHolder.gameObject.transform.SetParent(parent, false);
			equipmentHolder.SetSlotType(slotType);
			equipmentHolder.IsShowNewEquipmentIcon = true;
			return equipmentHolder;
		}
		#endregion

		void RegisterUIEvent()
		{
			helmetHolder.EquipmentClicked += OnEquipmentClicked;
			waistArmorHolder.EquipmentClicked += OnEquipmentClicked;
			armArmorHolder.EquipmentClicked += OnEquipmentClicked;
			hipArmorHolder.EquipmentClicked += OnEquipmentClicked;
			footArmorHolder.EquipmentClicked += OnEquipmentClicked;
			weaponHolder.EquipmentClicked += OnEquipmentClicked;
			presetTypeTogglesPanel.PresetToggleSelected += OnPresetTypeChanged;
			presetTypeTogglesPanel.RefreshUI();

			foreach (PresetToggle toggle in presetToggles)
			{
				// Default selection
				if (toggle.SequenceID == CurrentPlayer.PresetManager.ActivePreset.Sequence)
				{
					// isOn is set before this toggle's handler is attached, so the default
					// selection does not go through OnPresetSequenceChanged for this toggle.
					toggle.isOn = true;
				}
				toggle.PresetChanged += OnPresetSequenceChanged;
			}

			presetPanel.CardClicked += OnCardHolderClicked;
			presetPanel.PresetUpdated += OnPresetUpdated;
			showPerksButton.ButtonClicked += ShowPerks;
			hidePerksButton.ButtonClicked += HidePerks;
			showEmote.ButtonClicked += ShowEmoteInventoryDialog;
		}

		void OnPresetUpdated(CardPreset preset)
		{
			// After each card edit, any open card detail is closed and the average stamina and
			// perks are recomputed.
			presetPanel.HideCardDetail();
			RefreshAverageStamina();
			perks.RefreshUI();
		}

		void OnEquipmentClicked(PlayerEquipment obj, EquipmentSlotType slotType)
		{
			var equipmentDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<Equipment.EquipmentDialog>();
			// The equipment dialog opens on the clicked slot's tab for the active preset; the
			// clicked equipment itself is not passed on.
			equipmentDialog.SetPresetID(CurrentPlayer.PresetManager.ActivePresetID);
			equipmentDialog.SetEquipmentTab(slotType);
			MonoSingleton<DialogManager>.Instance.ShowDialog(equipmentDialog);
		}

		void OnEquipmentTypeSeenChanged(IEnumerable<EquipmentSlotType> slotTypes)
		{
			foreach (EquipmentSlotType slotType in slotTypes)
			{
				// The dictionary indexer throws KeyNotFoundException for a slot type that has no
				// holder.
				slotTypeToEquipmentHolder[slotType].RefreshUI();
			}
		}

		void SetEquipmentButtons(Hope.EquipmentManagement.EquipmentPreset equipmentPreset)
		{
			// Every holder starts in this set and is removed once filled; any left over are
			// cleared below. A holder mapped to two slots trips the second assert.
			var equipmentHolderSet = new HashSet<EquipmentHolder>() { helmetHolder, waistArmorHolder, armArmorHolder, hipArmorHolder, footArmorHolder, weaponHolder };
			foreach (KeyValuePair<EquipmentSlotType, EquipmentHolder> pair in slotTypeToEquipmentHolder)
			{
				// Find data to update
				PlayerEquipment equipment = equipmentPreset.GetEquipmentBySlot(pair.Key);
				EquipmentHolder holder = pair.Value;
				Debug.Assert(holder != null, "Can't find slot to equip");
				Debug.Assert(equipmentHolderSet.Contains(holder), "This slot has been used");

				// Update equipment holder
				holder.SetPlayerEquipment(equipment);
				holder.ShowLockIcon(false);
				equipmentHolderSet.Remove(holder);
			}

			// Hide equipment without data
			foreach (EquipmentHolder holder in equipmentHolderSet)
			{
				holder.SetPlayerEquipment(null);
			}
		}

		Hope.EquipmentManagement.EquipmentPreset GetEquipmentsPreset(int presetID)
		{
			return CurrentPlayer.EquipmentManager.GetEquipmentPreset(presetID);
		}

		void SetCardButtons(int presetID)
		{
			presetPanel.SetPreset(presetID);
			presetPanel.HideCardDetail();
		}

		void SetEquipmentsWithPresetID(int presetID)
		{
			Hope.EquipmentManagement.EquipmentPreset equipmentPreset = GetEquipmentsPreset(presetID);
			SetEquipmentButtons(equipmentPreset);
			// The stats panel receives the same preset's full equipment list, so the stats match
			// the slots shown.
			statsPanel.SetEquipments(equipmentPreset.GetPlayerEquipments());
		}

		void ShowPerks()
		{
			perks.gameObject.SetActive(true);
		}

		void HidePerks()
		{
			perks.gameObject.SetActive(false);
		}

		protected override void OnActive()
		{
			base.OnActive();

			// Runs on first show and on each return to this dialog, redrawing everything from the
			// active preset, which may have changed while another dialog was on top.
			int activePresetID = CurrentPlayer.PresetManager.ActivePresetID;
			avatarRenderer.UpdateAvatarModel(activePresetID);
			perks.RefreshUI();
			HidePerks();
			SetCardButtons(activePresetID);
			// Guards against activation before SetupEquipmentHolders has built the map.
			if (slotTypeToEquipmentHolder != null)
			{
				SetEquipmentsWithPresetID(activePresetID);
			}
			presetTypeTogglesPanel.RefreshUI();
			RefreshAverageStamina();
			// New-card icons stay visible on the first activation and are hidden on later ones.
			if (isInitialized)
			{
				presetPanel.HideAllNewCardIcons();
			}
			isInitialized = true;
		}

		protected override void OnInactive()
		{
			base.OnInactive();

			// The avatar model goes back to its pool while the dialog is inactive; OnActive
			// rebuilds it through UpdateAvatarModel.
			avatarRenderer.ReturnAvatarToPool();
		}
	}
}
