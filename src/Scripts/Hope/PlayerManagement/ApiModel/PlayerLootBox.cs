/*
 * Holds one owned loot box from JSON: its database id, its game data id, and the player level and
 * PvP rank stored with it.
 */
using Newtonsoft.Json;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerLootBox
    {
        [JsonProperty("loot_box_database_id")]
        public string LootBoxDatabaseID { get; private set; }

        [JsonProperty("loot_box_id")]
        public string LootBoxGameDataID { get; private set; }

        [JsonProperty("player_level")]
        public int PlayerLevel { get; private set; }

        [JsonProperty("pvp_rank")]
        public int PVPRank { get; private set; }
    }
}
