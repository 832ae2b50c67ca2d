/*
 * Stores active-preset choices in a local JSON file, scoped to one player ID. The file is loaded
 * once at construction. Every getter and setter first checks that the loaded data belongs to the
 * logged-in player, and otherwise replaces it with empty data, so one account never sees another's
 * choices. Each setter rewrites the whole file immediately.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.IO;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.PresetManagement
{
    public class PresetLocalDataManager
    {
        private const string dataFile = "localPreset";
        private const string playerIDKey = "active_preset_player";
        private const string savedActivePresetKey = "active_preset_saved";
        private const string unsavedActivePresetKey = "active_preset_unsaved";
        private const string activeSequenceKeyPrefix = "active_sequence_";

        private LocalPresetData data;

        /// <summary>
        /// Null when no player data or user is loaded.
        /// </summary>
        private string currentPlayerID => Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData?.User?.PlayerId;

        public PresetLocalDataManager()
        {
            LoadData();
        }

        public int? GetSavedActivePreset()
        {
            ValidateData();
            return data.savedActivePreset;
        }

        public void SetSavedActivePreset(int? preset)
        {
            ValidateData();
            data.savedActivePreset = preset;
            SaveData();
        }

        public int? GetUnsavedActivePreset()
        {
            ValidateData();
            return data.unsavedActivePreset;
        }

        public void SetUnsavedActivePreset(int? preset)
        {
            ValidateData();
            data.unsavedActivePreset = preset;

            SaveData();
        }

        public int GetActiveSequence(WeaponType weaponType)
        {
            ValidateData();
            // Keys are the weapon type's Value string; a weapon type never stored reads as the
            // default sequence.
            if (!data.activeSequenceByWeapon.TryGetValue(weaponType.Value, out int activeSequence))
            {
                activeSequence = ActivePresetManager.DefaultSequenceID;
            }

            return activeSequence;
        }

        public void SetActiveSequence(WeaponType weaponType, int sequence)
        {
            ValidateData();
            data.activeSequenceByWeapon[weaponType.Value] = sequence;

            SaveData();
        }

        private void ValidateData()
        {
            // A fresh file counts as a mismatch because its playerID is null until the first
            // reset. Likewise, data written for one account is discarded, and the file
            // overwritten, when another account logs in.
            if (data == null || data.playerID != currentPlayerID)
            {
                Debug.Assert(!string.IsNullOrEmpty(currentPlayerID), "PlayerID should never be null");

                Reset();
            }
        }

        private void Reset()
        {
            // The new data is tagged with the current ID and saved at once, so the file now
            // belongs to this player.
            data = new LocalPresetData { playerID = currentPlayerID };
            SaveData();
        }

        private void LoadData()
        {
            if (!FileWrapper.IsExist(dataFile))
            {
                // With no file yet, start with empty, untagged data that the first validation
                // replaces.
                data = new LocalPresetData();
            }
            else
            {
                string jsonString = FileWrapper.LoadAsString(dataFile);
                data = JsonConvert.DeserializeObject<LocalPresetData>(jsonString);
            }

            Debug.Assert(data != null, "Local preset data should never be null");
        }

        private void SaveData()
        {
            string jsonString = JsonConvert.SerializeObject(data);
            FileWrapper.Save(dataFile, jsonString);
        }

        /// <summary>
        /// Shape of the JSON file; its public fields are serialized by name, and a null preset
        /// means no value is recorded.
        /// </summary>
        private class LocalPresetData
        {
            public string playerID;
            public int? savedActivePreset = null;
            public int? unsavedActivePreset = null;
            public Dictionary<string, int> activeSequenceByWeapon = new Dictionary<string, int>();
        }
    }
}
