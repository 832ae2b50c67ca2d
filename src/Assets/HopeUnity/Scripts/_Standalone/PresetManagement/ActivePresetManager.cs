/*
 * Tracks which preset is active for a player and which preset sequence is active for each weapon
 * type. For the current player, the choice is mirrored in a local file in two stages:
 * SetActivePreset records it as unsaved, and SaveActivePreset sends it to the backend and marks it
 * saved on success. Init must run once, after the player's PresetManager is ready, because it
 * reads the active preset and resolves sequences through it. For other players only the server's
 * active preset is used, and nothing is written locally.
 */
using System.Collections.Generic;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.PresetManagement
{
    public class ActivePresetManager
    {
        public int ActivePresetID { get; private set; }

        /// <summary>
        /// Sequence assumed for a weapon type with no recorded choice.
        /// </summary>
        public const int DefaultSequenceID = 1;

        private const int defaultPresetID = 1;
        private const int maxSequence = 3;

        /// <summary>
        /// Active sequence per weapon type; each SetActiveSequence call overwrites the entry for
        /// that preset's weapon type.
        /// </summary>
        private readonly Dictionary<WeaponType, int> weaponActiveSequenceMap;
        private readonly Player player;
        private readonly PresetLocalDataManager localData;
        
        private PresetManager presetManager => player.PresetManager;

        public ActivePresetManager(Player player)
        {
            this.player = player;
            weaponActiveSequenceMap = new Dictionary<WeaponType, int>();
            localData = new PresetLocalDataManager();
        }

        public void Init()
        {
            // Starts from the server value; for the current player, local data may replace it with
            // a newer unsaved choice.
            ActivePresetID = player.Data.User.ActivePreset;
            if (player.IsCurrentPlayer)
            {
                ReadLocalData();
            }

            WeaponType activeWeaponType = presetManager.ActivePreset.WeaponType;
            // If the active preset's weapon type is locked or new, the default preset is used
            // instead.
            if (presetManager.IsWeaponTypeLocked(activeWeaponType) || presetManager.IsNewWeaponPreset(activeWeaponType))
            {
                ActivePresetID = defaultPresetID;
            }

            SetActiveSequence(ActivePresetID);
        }

        public void SetActivePreset(int presetID)
        {
            // Other players' presets are read-only here, so the call is ignored.
            if (!player.IsCurrentPlayer)
            {
                return;
            }

            Debug.AssertFormat(IsValidPresetID(presetID), "Invalid presetID: {0}", presetID);

            // Reselecting the already active preset changes nothing, logs no analytics event and
            // writes no file.
            if (ActivePresetID != presetID)
            {
                ActivePresetID = presetID;
                // Kept as unsaved until SaveActivePreset succeeds.
                localData.SetUnsavedActivePreset(presetID);                                
                SetActiveSequence(presetID);

                MonoSingleton<HopeAnalytics>.Instance.Inventory.LogPresetSelect();
            }
        }

        public void SaveActivePreset(System.Action<bool> saveCallback)
        {
            // For other players, when no save is needed, or when the active preset is invalid, no
            // request is sent and saveCallback is never invoked.
            if (!player.IsCurrentPlayer)
            {
                return;
            }

            int? unsavedActivePreset = localData.GetUnsavedActivePreset();
            int? savedActivePreset = localData.GetSavedActivePreset();

            bool isActivePresetValid = presetManager.IsPresetValid(presetManager.ActivePresetID);
            // A save is needed only if an unsaved choice exists and differs from the last saved
            // one. For example, saved 2 and unsaved 3 sends 3, while an unsaved value that is null
            // or equal to saved sends nothing.
            bool isSaveRequired = unsavedActivePreset != null && (unsavedActivePreset != savedActivePreset);

            if (isSaveRequired && isActivePresetValid)
            {
                Debug.AssertFormat(unsavedActivePreset == presetManager.ActivePresetID, "Mismatch unsaved active preset ID, unsavedActivePreset: {0}, presetManager.ActivePresetID: {1}", unsavedActivePreset, presetManager.ActivePresetID);
                // Binds saveCallback so the response handler can report the result to the caller.
                void Converter(Backend.Response response) => OnActivePresetSaved(response, saveCallback);
                presetManager.RequestManager.SaveActivePreset(presetManager.ActivePresetID, Converter);
            }
        }

        public PresetInfo GetActiveSequence(WeaponType weaponType)
        {
            // Weapon types never set fall back to the default sequence.
            if (!weaponActiveSequenceMap.TryGetValue(weaponType, out int sequence))
            {
                sequence = DefaultSequenceID;
            }

            PresetInfo presetInfo = presetManager.GetPresetInfosByWeaponType(weaponType).Find(preset => preset.Sequence == sequence);
            // The assertion only logs, so null is returned when no preset of that weapon type has
            // the sequence.
            Debug.AssertFormat(presetInfo != null, "Preset Info not found, weaponType: {0}, sequence: {1}", weaponType, sequence);

            return presetInfo;
        }
        
        private void OnActivePresetSaved(Backend.Response response, System.Action<bool> saveCallback)
        {
            // On success the saved value becomes the active preset and the unsaved mark is
            // cleared; on failure the unsaved mark stays, so a later save retries.
            if (response.IsSuccess)
            {
                ResetLocalActivePresetValues();
            }
            else
            {
                HopeDialogHelper.ShowResponseError(response);
            }

            saveCallback?.Invoke(response.IsSuccess);
        }

        /// <summary>
        /// Read active preset from local.
        /// Local activePresetID get prioritized only if it is newer and the weapon type is not locked nor new
        /// </summary>
        private void ReadLocalData()
        {
            // Uses Add, which throws on a duplicate key, so this must run on the empty map before
            // any SetActiveSequence call.
            weaponActiveSequenceMap.Add(WeaponType.LongSword, localData.GetActiveSequence(WeaponType.LongSword));
            weaponActiveSequenceMap.Add(WeaponType.SwordAndShield, localData.GetActiveSequence(WeaponType.SwordAndShield));
            weaponActiveSequenceMap.Add(WeaponType.GreatWeapon, localData.GetActiveSequence(WeaponType.GreatWeapon));

            int? savedActivePreset = localData.GetSavedActivePreset();
            // A missing saved value, or one that differs from the server's active preset, means
            // the local state is stale, so it is reset. Otherwise an unsaved choice made after the
            // last save wins; for example, server 2, saved 2 and unsaved 3 give active preset 3.
            if (savedActivePreset == null || (savedActivePreset != ActivePresetID && savedActivePreset != null))
            {
                ResetLocalActivePresetValues();
            }
            else
            {
                int? unsavedActivePreset = localData.GetUnsavedActivePreset();
                if (unsavedActivePreset != null)
                {
                    ActivePresetID = unsavedActivePreset.Value;
                }
            }
        }

        private void SetActiveSequence(int presetID)
        {
            PresetInfo presetInfo = presetManager.GetPresetInfo(presetID);
            int maxPresets = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.Presets;
            // The sequence must lie between 1 and the configured preset count.
            Debug.AssertFormat(presetInfo.Sequence > 0 && presetInfo.Sequence <= maxPresets, "Invalid preset sequence: {0}", presetInfo.Sequence);
            weaponActiveSequenceMap[presetInfo.WeaponType] = presetInfo.Sequence;

            if (player.IsCurrentPlayer)
            {
                // Persisted only for the current player, so opponents never overwrite local data.
                localData.SetActiveSequence(presetInfo.WeaponType, presetInfo.Sequence);
            }
        }
        
        private void ResetLocalActivePresetValues()
        {
            // Saved takes the preset manager's active preset and unsaved is cleared, so the next
            // SaveActivePreset finds nothing to send.
            localData.SetSavedActivePreset(presetManager.ActivePresetID);
            localData.SetUnsavedActivePreset(null);
        }

        private bool IsValidPresetID(int presetID)
        {
            int maxPresets = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.Presets;
            // Valid IDs run from 1 to the configured preset count inclusive; with 6 presets, that
            // is 1 to 6.
            return presetID > 0 && presetID <= maxPresets;
        }

        private bool IsValidSequence(int sequence)
        {
            return sequence > 0 && sequence <= maxSequence;
        }
    }
}
