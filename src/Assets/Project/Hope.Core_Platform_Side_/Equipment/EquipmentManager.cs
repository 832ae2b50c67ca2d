/*
 * Coordinates the player's equipment: it owns the EquipmentInventory, keeps one EquipmentPreset
 * per preset ID found in PlayerData, and forwards enhance, sell, lock and seen operations to
 * EquipmentRequestManager. Presets are built once at construction from the stored preset table.
 * Each one is rebuilt from the inventory whenever PlayerData raises EquipmentPresetChanged, and
 * local edits to any preset are relayed through the PresetUpdated event. Validity checks compare a
 * preset's item count with the game config and its weapon type with the PresetManager's info, and
 * bulk changes touch only presets that pass. Inventory capacity comes from game data for the
 * profile's inventory level, and slot upgrades go straight to the backend.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.PresetManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Backend;
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Shop;
using TaltaTix.Hope.UI.Common;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace TaltaTix.Hope.EquipmentManagement
{
    public class EquipmentManager
    {
        public readonly EquipmentInventory Inventory;

        /// <summary>
        /// Sends the backend requests for enhance, sell, lock and seen changes.
        /// </summary>
        private EquipmentRequestManager equipmentRequestManager;
        /// <summary>
        /// Maps preset ID to preset; filled by SetupEquipmentPresets, and PopulatePreset may
        /// replace entries.
        /// </summary>
        private Dictionary<int, EquipmentPreset> presets;

        private Player player;

        /// <summary>
        /// Inventory is created before SetupEquipmentPresets because each EquipmentPreset
        /// constructor reads its contents from Inventory.
        /// </summary>
        public EquipmentManager(Player player)
        {
            this.player = player;

            presets = new Dictionary<int, EquipmentPreset>();
            
            Inventory = new EquipmentInventory(player.Data);

            equipmentRequestManager = new EquipmentRequestManager(player.Data);

            SetupEquipmentPresets();

            // Subscribed only after the presets exist, since OnRemotePresetsUpdated indexes into
            // them.
            player.Data.EquipmentPresetChanged += OnRemotePresetsUpdated;
        }

        /// <summary>
        /// True only when the item is not already in the active preset and its level does not
        /// exceed the user's; a level 10 item with a level 9 user gives false.
        /// </summary>
        public bool IsEquipableInActivePreset(PlayerEquipment equipment)
        {
            return !GetActivePreset().HasEquipment(equipment) && !(equipment.Level > player.Data.User.Level);
        }

        public event Action<EquipmentPreset> PresetUpdated;
        public event Action InventoryUpdated;
        /// <summary>
        /// Raised with the distinct slot types of the items just marked seen.
        /// </summary>
        public event Action<IEnumerable<EquipmentSlotType>> EquipmentTypeSeenChanged;

        /// <summary>
        /// Replaces presetID with a preset that holds the given weapon plus every non-weapon item
        /// of sourcePresetID.
        /// </summary>
        public void PopulatePreset(int presetID, int sourcePresetID, PlayerEquipment weapon)
        {
            Debug.AssertFormat(presetID != sourcePresetID, $"Populate preset from itself should not happen");

            EquipmentPreset sourcePreset = GetEquipmentPreset(sourcePresetID);

            // Starts from whatever the inventory has stored for presetID, and is asserted to have
            // no weapon so that AddEquipment can fill that slot.
            EquipmentPreset composited = new EquipmentPreset(this, presetID);
            Debug.Assert(composited.GetEquipmentBySlot(EquipmentSlotType.Weapon) == null, "Preset weapon should be null");

            // AddEquipment raises PresetUpdated here, but the new preset is not subscribed yet, so
            // these adds are not relayed to the manager's listeners.
            composited.AddEquipment(weapon);
            foreach (PlayerEquipment playerEquipment in sourcePreset.GetPlayerEquipments())
            {
                if (playerEquipment.GetSlotType() == EquipmentSlotType.Weapon)
                {
                    continue;
                }

                composited.AddEquipment(playerEquipment);
            }

            // The old preset is unsubscribed first so it stops relaying events once it has been
            // replaced.
            if (presets.ContainsKey(presetID))
            {
                presets[presetID].PresetUpdated -= OnLocalPresetUpdated;
            }

            presets[presetID] = composited;
            presets[presetID].PresetUpdated += OnLocalPresetUpdated;

        }

        /// <summary>
        /// False for unknown IDs. Otherwise the preset must hold exactly the configured number of
        /// items, and its weapon's type must match the type PresetManager records for that preset.
        /// With a config amount of 5, a preset holding 4 items returns false without its weapon
        /// being checked.
        /// </summary>
        public bool IsPresetValid(int presetID)
        {
            if (!presets.ContainsKey(presetID))
            {
                return false;
            }
            
            bool isPresetValid = true;

            EquipmentPreset preset = GetEquipmentPreset(presetID);

            if (isPresetValid)
            {
                int targetEquipPresetCount = Singleton<GameAuthentication<PlayerData,GameData>>.Instance.GameData.GameConfig.PresetEquipmentAmount;
                isPresetValid = preset.GetPlayerEquipments().Count() == targetEquipPresetCount;
            }

            if (isPresetValid)
            {
                PlayerEquipment weapon = preset.GetEquipmentBySlot(EquipmentSlotType.Weapon);
                GameDataEquipmentWeapon gameDataEquipmentWeapon = weapon.GetGameData<GameDataEquipmentWeapon>();
                isPresetValid = gameDataEquipmentWeapon.WeaponType == player.PresetManager.GetPresetInfo(presetID).WeaponType;
            }

            return isPresetValid;
        }

        /// <summary>
        /// The asserts only log, so an unknown ID still reaches the dictionary indexer, which
        /// throws KeyNotFoundException.
        /// </summary>
        public EquipmentPreset GetEquipmentPreset(int equipmentPresetID)
        {
            Debug.Assert(presets.ContainsKey(equipmentPresetID), "Something is wrong with equipmentPresetID: " + equipmentPresetID);
            Debug.Assert(presets[equipmentPresetID] != null);

            return presets[equipmentPresetID];
        }

        public EquipmentPreset GetActivePreset()
        {
            return GetEquipmentPreset(player.PresetManager.ActivePresetID);
        }

        /// <summary>
        /// A weapon goes only to presets for its weapon type, and any other item goes to every
        /// unlocked preset; presets that fail IsPresetValid are left as they are.
        /// </summary>
        public void ChangeEquipmentAllPresets(PlayerEquipment equipment)
        {
            List<PresetInfo> presetInfos;

            bool isWeapon = equipment.GetSlotType() == EquipmentSlotType.Weapon;
            if (isWeapon)
            {
                WeaponType weaponType = equipment.GetGameData<GameDataEquipmentWeapon>().WeaponType;
                presetInfos = player.PresetManager.GetPresetInfosByWeaponType(weaponType);
            }
            else
            {
                presetInfos = player.PresetManager.GetUnlockedPresetInfos();
            }

            foreach (PresetInfo presetInfo in presetInfos)
            {
                if (!IsPresetValid(presetInfo.ID))
                {
                    continue;
                }

                ChangeEquipment(presetInfo.ID, equipment);
                // After the switch, the card preset with the same ID fills its empty slots.
                player.CardManager.GetPreset(presetInfo.ID).FillEmptySlots();
            }
        }
        
        /// <summary>
        /// Replaces the item in the slot matching the new item's slot type; SwitchEquipment asserts
        /// that this slot is already filled.
        /// </summary>
        public void ChangeEquipment(int equipmentPresetID, PlayerEquipment equipmentToEquip)
        {
            Debug.Assert((presets.ContainsKey(equipmentPresetID)), "Something is wrong with equipmentPresetID: " + equipmentPresetID);
            Debug.Assert(presets[equipmentPresetID] != null, "Invalid equipment preset ID");

            presets[equipmentPresetID].SwitchEquipment(equipmentToEquip);
        }

        /// <summary>
        /// The target's pending lock state is sent before the enhance request; the callback
        /// receives the success flag, the resulting equipment and the loot boxes.
        /// </summary>
        public void EnhanceEquipment(string equipmentDbId, string[] equipmentDbIds, Action<bool,PlayerEquipment,PlayerLootBox[]> callback)
        {
            SaveLockStateIfDirty(Inventory.GetEquipmentById(equipmentDbId));

            equipmentRequestManager.EnhanceEquipment(equipmentDbId, equipmentDbIds,
                (isSuccess, playerEquipment, lootBoxes) => { callback?.Invoke(isSuccess,playerEquipment,lootBoxes); });
        }

        /// <summary>
        /// The check is an assert, so it logs rather than stops the sale; any pending lock change
        /// is sent before the sell request.
        /// </summary>
        public void SellEquipment(PlayerEquipment equipment, Action<bool, string> callback)
        {
            Debug.Assert(CanDestroyed(equipment), "locked/equipped equipment cannot be sold");
            
            SaveLockStateIfDirty(equipment);
            
            equipmentRequestManager.SellEquipment(equipment.EquipmentDbId, callback);
        }

        /// <summary>
        /// An item can be destroyed only when it is unlocked and no preset holds it.
        /// </summary>
        public bool CanDestroyed(PlayerEquipment equipment)
        {
            return !equipment.IsLocked && !IsInAnyPreset(equipment);
        }

        /// <summary>
        /// Only items still new and not removed from the inventory are marked; each is flagged seen
        /// locally at once, then all their IDs go out in a single request.
        /// </summary>
        public void MarkEquipmentsSeen(IEnumerable<PlayerEquipment> equipments, Action<bool> callback = null)
        {
            List<string> equipmentIDsToMarkSeen = new List<string>();
            List<EquipmentSlotType> affectedSlotTypes = new List<EquipmentSlotType>();

            foreach (PlayerEquipment playerEquipment in equipments)
            {
                if (playerEquipment.IsRemovedFromPlayer
                    || !playerEquipment.IsNew)
                {
                    continue;
                }

                equipmentIDsToMarkSeen.Add(playerEquipment.EquipmentDbId);
                playerEquipment.MarkSeen();

                EquipmentSlotType slotType = playerEquipment.GetSlotType();
                if (!affectedSlotTypes.Contains(slotType))
                {
                    affectedSlotTypes.Add(slotType);
                }
            }

            // When no item qualifies, no request is sent and callback is never invoked.
            if (equipmentIDsToMarkSeen != null && equipmentIDsToMarkSeen.Count > 0)
            {
                equipmentRequestManager.MarkEquipmentsSeen(equipmentIDsToMarkSeen, isSuccess =>
                {
                    callback?.Invoke(isSuccess);
                });

                // Raised right after the request is sent, without waiting for the reply.
                EquipmentTypeSeenChanged?.Invoke(affectedSlotTypes);
            }
        }

        /// <summary>
        /// Capacity minus item count; capacity 50 with 48 items gives 2, and the result is negative
        /// when the items exceed the capacity.
        /// </summary>
        public int GetInventoryFreeSpace()
        {
            return GetInventoryCapacity() - GetInventoryUsedSpace();
        }

        public int GetInventoryUsedSpace()
        {
            return Inventory.AllEquipments.Count;
        }

        public int GetInventoryCapacity()
        {
            return GetInventorySlotsData().InventorySlot;
        }

        /// <summary>
        /// Reads the slot entry for the profile's current InventoryLevel from game data.
        /// </summary>
        public GameDataInventorySlot GetInventorySlotsData()
        {
            return Singleton<GameAuthentication<PlayerData,GameData>>.Instance.GameData.InventorySlots[CurrentPlayer.Profile.InventoryLevel];
        }

        /// <summary>
        /// On failure the error dialog is shown and serverResponse still gets the reply; on success
        /// the profile is updated before serverResponse runs.
        /// </summary>
        public void UpgradeInventorySlotRequest(Action<Response> serverResponse)
        {
            UpgradeInventorySlotRequest request = new UpgradeInventorySlotRequest(response =>
            {
                if (!response.IsSuccess)
                {
                    ResponseError errorData = (ResponseError) response;
                    HopeDialogHelper.ShowMessage($"Error:{errorData.StatusCode}", errorData.ExceptionMessage, null);
                    serverResponse?.Invoke(response);
                    return;
                }

                ResponseSuccess responseSuccess = (ResponseSuccess) response;
                UpgradeInventorySlotModel model = (UpgradeInventorySlotModel) responseSuccess.ModelData;

                HopeUser hopeUser = CurrentPlayer.Player.Data.User;
                // Capacity is read before UpdatePlayerProfile so it reflects the level before the
                // upgrade; analytics records it after the callback.
                int prevInventoryLevel = CurrentPlayer.EquipmentManager.GetInventoryCapacity();
                CurrentPlayer.UpdatePlayerProfile(model.User, true);

                serverResponse?.Invoke(response);
                
                ///////////////////////Analysis Record/////////////////////
                HopeAnalytics.Instance.Inventory.LogInventoryExpand(hopeUser, prevInventoryLevel);
                ///////////////////////Analysis Record/////////////////////
                
            });
            BackendService.Instance.SendRequest(request);
        }

        /// <summary>
        /// Sends the current lock flag only when it has changed locally; no callback is attached,
        /// so the outcome is not reported.
        /// </summary>
        public void SaveLockStateIfDirty(PlayerEquipment equipment)
        {
            if (equipment == null || !equipment.IsLockStateDirty)
            {
                return;
            }
            
            equipmentRequestManager.SetEquipmentLock(equipment.EquipmentDbId, equipment.IsLocked, null);
        }

        /// <summary>
        /// Stops at the first preset that holds the item.
        /// </summary>
        public bool IsInAnyPreset(PlayerEquipment equipment)
        {
            bool isInAnyPreset = false;
            foreach (EquipmentPreset preset in presets.Values)
            {
                if (preset.HasEquipment(equipment))
                {
                    isInAnyPreset = true;
                    break;
                }
            }

            return isInAnyPreset;
        }

        /// <summary>
        /// The local list shadows the presets field, so the loop reads the field through
        /// this.presets.
        /// </summary>
        public List<EquipmentPreset> GetEquippedPresets(PlayerEquipment equipment)
        {
            List<EquipmentPreset> presets = new List<EquipmentPreset>();
            foreach (EquipmentPreset preset in this.presets.Values)
            {
                if (preset.HasEquipment(equipment))
                {
                    presets.Add(preset);
                }
            }

            return presets;
        }

        /// <summary>
        /// Creates one preset per key in the stored preset table and subscribes to each; it is
        /// asserted to run once, on an empty dictionary.
        /// </summary>
        private void SetupEquipmentPresets()
        {
            Debug.Assert(presets != null);
            Debug.Assert(presets.Count == 0, "This should be called only once");
            
            foreach (KeyValuePair<int, EquipmentPresetElement[]> pair in player.Data.EquipmentPresets)
            {
                EquipmentPreset equipmentPreset = new EquipmentPreset(this,pair.Key);
                equipmentPreset.PresetUpdated += OnLocalPresetUpdated;
                presets.Add(pair.Key,equipmentPreset);
            }
        }

        private void OnLocalPresetUpdated(EquipmentPreset equipmentPreset)
        {
            PresetUpdated?.Invoke(equipmentPreset);
        }


        /// <summary>
        /// Reloads one preset from the inventory, which discards its local edits and clears its
        /// dirty flag; an ID missing from presets makes the indexer throw.
        /// </summary>
        private void OnRemotePresetsUpdated(int presetID)
        {
            Debug.Assert(presets != null, "EquipmentPresets should not be null");
            Debug.Assert((presets.Count) > 0, "EquipmentPresets should be setup before updating");

            presets[presetID].UpdateEquipment();
        }
    }
}
