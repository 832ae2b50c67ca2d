/*
 * Ties the nine fixed presets (three per weapon type) to the player's card and equipment presets,
 * and decides when each is valid, dirty or needs uploading. Init must run before lookups, because
 * it fills the table that GetPresetInfo and the weapon-type queries read. Active-preset changes
 * are passed to ActivePresetManager, and uploads go through PresetRequestManager. While an upload
 * is pending, savingPresets holds the Time.time it was sent, until OnPresetSaved removes it. A
 * preset is dirty when its card or equipment half is dirty, and valid when its equipment is valid
 * and its cards are compatible.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TaltaTix.Hope.Purchase;
using TrueSync;
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Log;
using TaltaTix.Hope.CardManagement;
using TaltaTix.Hope.EquipmentManagement;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Assertions;

namespace TaltaTix.Hope.PresetManagement
{
	// simply a wrapper class for active card and equipment presets
	public class PresetManager
	{
		private const LogChannel logChannel = LogChannel.GameChannel2 | LogChannel.GameChannel14;

		private readonly Player player;

		private readonly ActivePresetManager activePresetManager;

		/// <summary>
		/// Maps a preset id to the Time.time at which its upload was sent. An entry exists only
		/// while a SavePreset request is waiting for OnPresetSaved.
		/// </summary>
		private readonly Dictionary<int, float> savingPresets;

		public readonly PresetRequestManager RequestManager;

		/// <summary>
		/// Filled once by InitPresetInfos and keyed by preset ids 1 to 9.
		/// </summary>
		private readonly Dictionary<int, PresetInfo> presetInfos;

		public int ActivePresetID
		{
			get { return activePresetManager.ActivePresetID; }
		}

		private PresetInfo activePreset;
		public PresetInfo ActivePreset
		{
			get
			{
				// The cached info is fetched again whenever ActivePresetManager reports a
				// different id, so this getter follows active-preset changes without any
				// notification.
				if (activePreset == null || activePreset.ID != ActivePresetID)
				{
					activePreset = GetPresetInfo(ActivePresetID);
				}
				return activePreset;
			}
		}

		public PresetManager(Player player)
		{
			this.player = player;

			activePresetManager = new ActivePresetManager(player);
			RequestManager = new PresetRequestManager(player);
			savingPresets = new Dictionary<int, float>();
			presetInfos = new Dictionary<int, PresetInfo>();
		}

		public void Init()
		{
			InitPresetInfos();
			
			activePresetManager.Init();
		}

		public PresetInfo GetPresetInfo(int presetID)
		{
			Debug.Assert(presetInfos != null, "Uninitialized presetInfos");

			PresetInfo presetInfo;
			// On a miss TryGetValue leaves presetInfo null, so an unknown id returns null after
			// the assertion has logged.
			presetInfos.TryGetValue(presetID, out presetInfo);
			Debug.AssertFormat(presetInfo != null, "Invalid presetID: {0}", presetID);
			return presetInfo;
		}

		/// <summary>
		/// Returns a new list on each call. With the fixed table it holds three presets for each of
		/// the three registered weapon types and is empty for any other type.
		/// </summary>
		public List<PresetInfo> GetPresetInfosByWeaponType(WeaponType weaponType)
		{
			List<PresetInfo> presetInfos = new List<PresetInfo>();

			foreach (PresetInfo info in this.presetInfos.Values)
			{
				if (info.WeaponType == weaponType)
				{
					presetInfos.Add(info);
				}
			}
			
			return presetInfos;
		}

		/// <summary>
		/// A preset is unlocked when the inventory holds any weapon of its weapon type.
		/// </summary>
		public List<PresetInfo> GetUnlockedPresetInfos()
		{
			List<PresetInfo> presetInfos = new List<PresetInfo>();

			foreach (PresetInfo info in this.presetInfos.Values)
			{
				if (IsWeaponTypeLocked(info.WeaponType) == false)
				{
					presetInfos.Add(info);
				}
			}
			
			return presetInfos;
		}

		public void SetActivePreset(int presetID)
		{
			activePresetManager.SetActivePreset(presetID);
		}

		public void SaveActivePreset(Action<bool> saveCallback)
		{
			activePresetManager.SaveActivePreset(saveCallback);
		}

		/// <summary>
		/// Locked means the inventory has no weapon of this type at all.
		/// </summary>
		public bool IsWeaponTypeLocked(WeaponType weaponType)
		{
			return player.EquipmentManager.Inventory.GetAnyWeaponOfType(weaponType) == null;
		}

		public PresetInfo GetActiveSequenceByWeaponType(WeaponType weaponType)
		{
			return activePresetManager.GetActiveSequence(weaponType);
		}

		private void InitPresetInfos()
		{
			AddPresetInfos(new PresetInfo(1, WeaponType.LongSword, 1));
			AddPresetInfos(new PresetInfo(2, WeaponType.LongSword, 2));
			AddPresetInfos(new PresetInfo(3, WeaponType.LongSword, 3));

			AddPresetInfos(new PresetInfo(4, WeaponType.SwordAndShield, 1));
			AddPresetInfos(new PresetInfo(5, WeaponType.SwordAndShield, 2));
			AddPresetInfos(new PresetInfo(6, WeaponType.SwordAndShield, 3));

			AddPresetInfos(new PresetInfo(7, WeaponType.GreatWeapon, 1));
			AddPresetInfos(new PresetInfo(8, WeaponType.GreatWeapon, 2));
			AddPresetInfos(new PresetInfo(9, WeaponType.GreatWeapon, 3));
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate id, so the table can only be filled once per
		/// instance.
		/// </summary>
		private void AddPresetInfos(PresetInfo presetInfo)
		{
			presetInfos.Add(presetInfo.ID, presetInfo);
		}

		public void PopulatePresets(int presetID, int? sourcePresetID = null)
		{
			// Copying applies only when a different source id is given. Passing the target's own
			// id gives the same weapon choice as passing none, though it is still forwarded to the
			// card population.
			bool needCopy = sourcePresetID.HasValue && presetID != sourcePresetID.GetValueOrDefault();
			PresetInfo info = GetPresetInfo(presetID);
			PresetInfo sourceInfo = needCopy ? GetPresetInfo(sourcePresetID.Value) : null;
			PlayerEquipment equipment = null;
			// The source's weapon is reused only when both presets share a weapon type. For
			// example, PopulatePresets(5, 4) reuses preset 4's weapon because both are
			// SwordAndShield. PopulatePresets(5, 1) falls back to an inventory weapon because
			// preset 1 is LongSword.
			if (sourceInfo != null && sourceInfo.WeaponType == info.WeaponType)
			{
				equipment = player.EquipmentManager.GetEquipmentPreset(sourcePresetID.Value).GetEquipmentBySlot(EquipmentSlotType.Weapon);
			}
			// find a weapon from the player's inventory
			if (equipment == null)
			{
				equipment = player.EquipmentManager.Inventory.GetAnyWeaponOfType(info.WeaponType);
			}

			// With no weapon found, nothing is populated.
			if (equipment != null)
			{
				// Equipment is copied only into a preset that is not yet valid, so an already
				// filled preset keeps its gear.
				if (needCopy && player.EquipmentManager.IsPresetValid(presetID) == false)
				{
					player.EquipmentManager.PopulatePreset(presetID, sourcePresetID.Value, equipment);
				}

				CardPreset newSequence = player.CardManager.GetPreset(presetID);
				// Cards are filled only once the equipment half is valid and the card preset still
				// has room below MaxCardsInPreset.
				if (player.EquipmentManager.IsPresetValid(presetID) && newSequence.Cards.Count < CardPreset.MaxCardsInPreset)
				{
					player.CardManager.PopulatePreset(newSequence, sourcePresetID);
				}
			}
		}

		/// <summary>
		/// Passing false uploads every dirty preset; passing true skips those that fail
		/// IsPresetValid.
		/// </summary>
		public void SaveDirtyPresets(bool saveOnlyValidPreset)
		{
			List<int> dirtyPresets = GetDirtyPresets();
			foreach (int presetID in dirtyPresets)
			{
				if (saveOnlyValidPreset == false || IsPresetValid(presetID))
				{
					SavePreset(presetID);
				}
			}
		}

		public void SavePreset(int presetID)
		{
			Debug.AssertFormat(presetInfos.ContainsKey(presetID), "Invalid presetID: {0}", presetID);
			CardPreset cardPreset = player.CardManager.GetPreset(presetID);
			EquipmentPreset equipPreset = player.EquipmentManager.GetEquipmentPreset(presetID);

			// A preset whose card and equipment halves are both clean needs no upload.
			if (IsPresetDirty(cardPreset, equipPreset) == false)
			{
				return;
			}

			// check if the preset is saving, if so, ignore
			if (IsPresetSavingInProgress(cardPreset, equipPreset))
			{
				return;
			}

			// The send time recorded here lets IsPresetSavingInProgress tell whether edits were
			// made after this upload began.
			RequestManager.SavePreset(cardPreset, equipPreset, response => OnPresetSaved(response, presetID));
			savingPresets[presetID] = Time.time;
		}

		/// <summary>
		/// Checks every preset id held in the player data, and returns true when there are none.
		/// </summary>
		public bool IsAllPresetValid()
		{
			bool valid = true;
			foreach (var pair in player.Data.EquipmentPresets)
			{
				if (IsPresetValid(pair.Key) == false)
				{
					valid = false;
					break;
				}
			}
			
			return valid;
		}

		public bool IsPresetValid(int presetID)
		{
			bool valid = player.EquipmentManager.IsPresetValid(presetID);
			if (valid)
			{
				CardPreset cardPreset = player.CardManager.GetPreset(presetID);
				valid = cardPreset.IsPresetCompatible();
			}

			return valid;
		}
		
		public bool IsPresetValidByWeaponType(WeaponType weaponType)
		{
			var infos = CurrentPlayer.PresetManager.GetPresetInfosByWeaponType(weaponType);
			foreach (PresetInfo info in infos)
			{
				if (IsPresetValid(info.ID))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The backend dictionary marks failed validations with true. The result is therefore true
		/// unless this id has an entry that is true, and a null dictionary or a missing id counts
		/// as valid.
		/// </summary>
		public bool IsPresetValidOnBackend(int presetID)
		{
			bool result = false;
			Dictionary<int, bool> resultDict = player.Data.User.PresetValidationFailedDict;
			if (resultDict != null && resultDict.ContainsKey(presetID))
			{
				result = resultDict[presetID];
			}

			return result == false;
		}

		/// <summary>
		/// Returns true as soon as any one equipment is unsaved; an empty sequence yields false.
		/// </summary>
		public bool IsUnsaved(IEnumerable<PlayerEquipment> equipments)
		{
			bool unsaved = false;
			foreach (PlayerEquipment equip in equipments)
			{
				if (IsUnsaved(equip))
				{
					unsaved = true;
					break;
				}
			}

			return unsaved;
		}

		/// <summary>
		/// Only dirty local presets are compared against the server copy held in
		/// player.Data.EquipmentPresets.
		/// </summary>
		public bool IsUnsaved(PlayerEquipment equipment)
		{
			bool unsaved = false;
			foreach (var pair in player.Data.EquipmentPresets)
			{
				EquipmentPreset localPreset = player.EquipmentManager.GetEquipmentPreset(pair.Key);
				if (localPreset.IsDirty && IsUnsaved(equipment, localPreset, pair.Value))
				{
					unsaved = true;
					break;
				}
			}

			return unsaved;
		}

		/// <summary>
		/// Returns true when the player owns a weapon of this type but none of its presets has
		/// valid equipment. Card validity is not considered.
		/// </summary>
		public bool IsNewWeaponPreset(WeaponType weaponType)
		{
			// no weapon, can't be valid
			if (IsWeaponTypeLocked(weaponType))
			{
				return false;
			}

			var infos = GetPresetInfosByWeaponType(weaponType);
			foreach (var info in infos)
			{
				// found valid preset
				if (player.EquipmentManager.IsPresetValid(info.ID))
				{
					return false;
				}
			}

			// no valid preset, this is a new weapon type
			return true;
		}

		/// <summary>
		/// Unsaved means the local preset and the server record disagree, matched by EquipmentDbId.
		/// The equipment is either equipped locally but absent from the record, or recorded but no
		/// longer equipped locally.
		/// </summary>
		private bool IsUnsaved(PlayerEquipment equipment, EquipmentPreset localPreset, EquipmentPresetElement[] actualData)
		{
			bool isEquipped = localPreset.HasEquipment(equipment);
			bool hasRecord = actualData.FirstOrDefault(e => e.EquipmentDbId == equipment.EquipmentDbId) != null;

			return isEquipped != hasRecord;
		}

		private List<int> GetDirtyPresets()
		{
			List<int> dirtyPresets = new List<int>();

			foreach (var pair in player.Data.EquipmentPresets)
			{
				if (IsPresetDirty(pair.Key))
				{
					dirtyPresets.Add(pair.Key);
				}
			}

			return dirtyPresets;
		}

		private bool IsPresetDirty(int presetID)
		{
			CardPreset cardPreset = player.CardManager.GetPreset(presetID);
			EquipmentPreset equipPreset = player.EquipmentManager.GetEquipmentPreset(presetID);
			return IsPresetDirty(cardPreset, equipPreset);
		}

		private bool IsPresetDirty(CardPreset cardPreset, EquipmentPreset equipPreset)
		{
			return cardPreset.IsDirty || equipPreset.IsDirty;
		}

		/// <summary>
		/// Clears the in-progress entry whatever the outcome, so a failed preset can be saved
		/// again. A failure also shows the save-failed dialog.
		/// </summary>
		private void OnPresetSaved(Response response, int presetID)
		{
			Debug.Assert(savingPresets.ContainsKey(presetID), "OnPresetSaved while the preset is not saving, presetID: " + presetID);
			savingPresets.Remove(presetID);

			if (response.IsSuccess == false)
			{
				PresetDialogHelper.ShowSaveFailedDialog();
			}
		}

		/// <summary>
		/// Compares the latest edit of either half with the time its upload was sent. For example,
		/// an upload sent at 10.0 and a card edit at 12.5 give 12.5 &gt; 10.0, so the save is not
		/// in progress and SavePreset sends again. An edit at 9.0 is already carried by the pending
		/// upload.
		/// </summary>
		private bool IsPresetSavingInProgress(CardPreset cardPreset, EquipmentPreset equipPreset)
		{
			Debug.Assert(cardPreset.CardPresetID == equipPreset.EquipmentPresetID, "Card-Equipment PresetID mismatch");
			float presetLastModifyTime = Mathf.Max(cardPreset.LastModifyTime, equipPreset.LastModifyTime);
			float lastSaveTime = 0f;
			// With no upload pending, TryGetValue yields 0, so any positive modify time counts as
			// not in progress.
			savingPresets.TryGetValue(cardPreset.CardPresetID, out lastSaveTime);
			return presetLastModifyTime <= lastSaveTime;
		}
	}
}
