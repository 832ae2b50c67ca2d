/*
 * Models one equipment item owned by a player, deserialized from JSON and exposed as a rewardable
 * item. After deserialization the string perk map is converted to fixed-point values, so perk
 * lookups and descriptions need no parsing. The lock flag supports a pending, unsaved change that
 * can be rolled back: SetIsLocked with saved set to false records the prior value, and
 * ResetIsLocked restores it. Static data is looked up from the loaded game data on every call
 * rather than cached.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TaltaTix.Utilities;
using UnityEngine;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerEquipment : IRewardable
    {
        /// <summary>
        /// Lock value that ResetIsLocked restores; it is meaningful only while IsLockStateDirty is
        /// true.
        /// </summary>
        private bool originalIsLocked;

        [JsonProperty("player_id")]
        public string PlayerID { get; private set; }

        [JsonProperty("equipment_database_id")]
        public string EquipmentDbId { get; private set; }

        [JsonProperty("slot")]
        public int Slot { get; private set; }

        [JsonProperty("game_data_id")]
        public string GameDataID { get; private set; }

        [JsonProperty("stats")]
        public int Stats { get; private set; }

        [JsonProperty("perk_map")]
        public Dictionary<string, string> Perks { get; private set; }

        /// <summary>
        /// Fixed-point copy of Perks, rebuilt in OnDeserialized; it stays null after the
        /// parameterless constructor until deserialization finishes.
        /// </summary>
        public Dictionary<string, FP> PerkFPs { get; private set; }


        [JsonProperty("level")]
        public int Level { get; private set; }

        [JsonProperty("is_new")]
        public bool IsNew { get; private set; }

        [JsonProperty("is_enhanced")]
        public bool IsEnhanced { get; private set; }

        [JsonProperty("is_locked")]
        public bool IsLocked { get; private set; }

        [JsonIgnore]
        public bool IsLockStateDirty { get; private set; }

        /// <summary>
        /// Only ever set to true here; nothing in this type resets it.
        /// </summary>
        [JsonIgnore]
        public bool IsRemovedFromPlayer { get; private set; }

        public event Action Updated;

        public PlayerEquipment() { }

        public PlayerEquipment(int slot, string gameDataId, int stats)
        {
            Slot = slot;
            GameDataID = gameDataId;
            Stats = stats;
            PerkFPs = new Dictionary<string, FP>();
        }

        /// <summary>
        /// Starting unlocked and clean, SetIsLocked(true, false) stores false as the original,
        /// marks the state dirty and raises Updated. A second unsaved call keeps that original, so
        /// a reset returns to the value before the first unsaved change. A saved call made while
        /// dirty makes the new value the original and clears the dirty flag.
        /// </summary>
        public void SetIsLocked(bool isLocked, bool saved = true)
        {
            if (!IsLockStateDirty)
                originalIsLocked = IsLocked;
            else if(saved)
                originalIsLocked = isLocked;

            // Updated fires only when the value actually changes, so a saved call that confirms
            // the pending value raises nothing.
            bool isChanged = IsLocked != isLocked;

            IsLocked = isLocked;
            IsLockStateDirty = !saved;

            if (isChanged)
                Updated?.Invoke();
        }

        /// <summary>
        /// Raises Updated even when the restored value equals the current one.
        /// </summary>
        public void ResetIsLocked()
        {
            if (!IsLockStateDirty) return;

            IsLocked = originalIsLocked;
            IsLockStateDirty = false;
            Updated?.Invoke();
        }

        public void SetRemovedFromPlayer()
        {
            IsRemovedFromPlayer = true;
        }

        /// <summary>
        /// Not cached: each call asks the game data again.
        /// </summary>
        public GameDataEquipment GetGameData()
        {
            return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEquipmentByPlayerEquipment(this);
        }

        public T GetGameData<T>() where T : GameDataEquipment
        {
            return GetGameData() as T;
        }

        public GameDataEquipmentLevel GetEquipmentLevel()
        {
            return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetEquipmentLevelByLevelAndRarity(GetGameData().Rarity, Level);
        }

        public EquipmentMaterial GetMaterial()
        {
            return GetGameData().Material;
        }

        public EquipmentSlotType GetSlotType()
        {
            return GetGameData().SlotID;
        }

        public string GetFullPathAsset(string gender)
        {
            return GetGameData().GetFullPathAsset(gender);
        }

        public void MarkSeen()
        {
            IsNew = false;
        }

        public bool IsSeen()
        {
            return !IsNew;
        }

        public string GetItemDatabaseID()
        {
            return EquipmentDbId;
        }

        public string GetItemGameDataID()
        {
            return GameDataID;
        }

        public string GetItemName()
        {
            return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEquipmentByPlayerEquipment(this).EquipmentName;
        }

        public Rarity GetItemRarity()
        {
            return GetGameData().Rarity;
        }

        /// <summary>
        /// Picks the sprite using the current player's gender, not the gender of the player in
        /// PlayerID.
        /// </summary>
        public Sprite GetItemSprite(bool isLarge = false)
        {
            bool isMale = CurrentPlayer.Profile.IsMale();
            return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEquipmentByPlayerEquipment(this).GetItemSprite(isMale, isLarge);
        }

        public bool IsCard()
        {
            return false;
        }

        public string GetPerkDescription(string perkID)
        {
            var perkData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetEquipmentPerkById(perkID);
            var value = GetPerkValue(perkID);
            // Percent values are scaled by 100 for display; for example, 0.15 shows as 15 in place
            // of {0}.
            if (perkData.PerkValueType == PerkValueType.Percent)
                value *= 100;

            return perkData.LocalizationDesc.Get().Replace("{0}", value.ToString());
        }

        /// <summary>
        /// A perk id missing from PerkFPs yields the default FP written by TryGetValue instead of
        /// throwing.
        /// </summary>
        public FP GetPerkValue(string perkID)
        {
            FP value = FP.Zero;
            PerkFPs.TryGetValue(perkID, out value);
            return value;
        }

        /// <summary>
        /// Runs after JSON population and converts each perk string with ToFP; a null Perks leaves
        /// an empty map.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            PerkFPs = new Dictionary<string, FP>();
            if (Perks != null)
            {
                foreach (var perk in Perks)
                {
                    PerkFPs[perk.Key] = perk.Value.ToFP();
                }
            }
        }
    }
}
