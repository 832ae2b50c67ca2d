/*
 * Holds a player's level and the combined stats worked out from that level and their equipment
 * when the battle is joined. Both are stored as JSON properties, so a deserialized copy keeps the
 * values without recalculating them.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.Model
{
    [Serializable]
    public class PlayerBattleStats
    {
        public PlayerBattleStats()
        {
        }

        /// <summary>
        /// PlayerStats and level are calculated at battle join time
        /// </summary>
        public PlayerBattleStats(int level, IEnumerable<PlayerEquipment> equipments)
        {
            Level = level;
            CalculatedStats = new PlayerStatsCalculator(level, equipments).TotalStats;
        }

        [JsonProperty]
        public int Level { get; private set; }

        [JsonProperty]
        public PlayerStats CalculatedStats { get; private set; }
    }
}
