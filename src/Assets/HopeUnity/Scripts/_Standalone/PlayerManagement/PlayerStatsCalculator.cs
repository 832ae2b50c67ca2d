/*
 * Derives a player's stats from two inputs: the level table supplies MaxHP, and the equipment list
 * supplies ATK and DEF. Each setter stores its input and recomputes its own part, then refreshes
 * TotalStats as the sum of both parts. Equipment and level values come from game data reached
 * through the authentication singleton, so that data must be loaded before any calculation.
 */
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.PlayerManagement
{
    public class PlayerStatsCalculator
    {
        public int PlayerLevel { get; private set; }

        public IEnumerable<PlayerEquipment> Equipments { get; private set; }

        public PlayerStats PlayerStats { get; private set; }
        public PlayerStats EquipmentStats { get; private set; }
        public PlayerStats TotalStats { get; private set; }

        /// <summary>
        /// All parts start at Zero so a total can be computed while only one input has been set.
        /// </summary>
        public PlayerStatsCalculator()
        {
            PlayerStats = PlayerStats.Zero;
            EquipmentStats = PlayerStats.Zero;
            TotalStats = PlayerStats.Zero;
        }

        public PlayerStatsCalculator(int playerLevel, IEnumerable<PlayerEquipment> equipments)
            : this()
        {
            // Level is applied first; the equipment step then averages DEF because totalDef is
            // false.
            SetPlayerLevel(playerLevel);
            SetEquipments(equipments, false);
        }

        public static FP GetEquipmentStat(PlayerEquipment equipment)
        {
            Debug.Assert(equipment != null);
            GameDataEquipment gameDataEquipment = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEquipmentByPlayerEquipment(equipment);
            // Scales the item's base stat by its game-data multiplier and rounds up; for example,
            // 10 * 1.25 = 12.5 becomes 13.
            FP stat = (FP)equipment.Stats * gameDataEquipment.StatValueMultiplierFP;
            return FP.Ceiling(stat);
        }

        public void SetPlayerLevel(int playerLevel)
        {
            PlayerLevel = playerLevel;
            CalculatePlayerStats();
        }

        public void SetEquipments(IEnumerable<PlayerEquipment> equipments, bool totalDef)
        {
            Equipments = equipments;
            CalculateEquipmentStats(totalDef);
        }

        /// <summary>
        /// Virtual so a derived calculator can change how the two parts combine; it runs at the end
        /// of both calculation steps.
        /// </summary>
        protected virtual void CalculateTotalStats()
        {
            TotalStats = PlayerStats + EquipmentStats;
        }

        private void CalculateEquipmentStats(bool totalDef)
        {
            FP weaponStat = FP.Zero; // weapon(s) stat
            FP dStat = FP.Zero; // defense stat (non weapon)
            // Divisor for averaging DEF: the preset's equipment count minus its one weapon slot,
            // so 5 slots give 4.
            int presetAmountWithoutWeapon = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.PresetEquipmentAmount - 1;

            Debug.Assert(Equipments != null);
            foreach (PlayerEquipment equipment in Equipments)
            {
                // A weapon-slot item replaces weaponStat, so with more than one weapon the last
                // one in the sequence wins; every other item adds to the DEF sum.
                if (equipment.GetSlotType() == EquipmentSlotType.Weapon)
                {
                    weaponStat = GetEquipmentStat(equipment);
                }
                else
                {
                    dStat += GetEquipmentStat(equipment);
                }
            }

            // With totalDef the full DEF sum is kept; otherwise the sum is averaged over the
            // non-weapon slots and floored, so 30 over 4 slots gives 7.5, stored as 7. The divisor
            // is fixed, so empty slots lower the average. MaxHP is zero because HP comes only from
            // the level.
            if (totalDef)
            {
                EquipmentStats = new PlayerStats(FP.Zero, weaponStat, dStat);
            }
            else
            {
                EquipmentStats = new PlayerStats(FP.Zero, weaponStat, FP.Floor(dStat / presetAmountWithoutWeapon));                
            }

            CalculateTotalStats();
        }

        private void CalculatePlayerStats()
        {
            // Level data supplies only HP; ATK and DEF come solely from equipment.
            GameDataPlayerLevel playerLevel = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPlayerLevelByLevel(PlayerLevel);
            PlayerStats = new PlayerStats(playerLevel.HP, FP.Zero, FP.Zero);
            CalculateTotalStats();
        }
    }
}
