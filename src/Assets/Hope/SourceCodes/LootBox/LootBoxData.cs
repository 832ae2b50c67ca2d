/*
 * Maps a loot box record from JSON: its database ID, game data ID, box level, PvP rank and
 * category. The private setters are filled by Newtonsoft through the JsonProperty attributes.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.LootBox
{
    public class LootBoxData
    {
        [JsonProperty("loot_box_database_id")]
        public string LootBoxDatabaseID { get; private set; }

        [JsonProperty("loot_box_game_id")]
        public string LootBoxGameDataID { get; private set; }

        [JsonProperty("box_level")]
        public int BoxLevel { get; private set; }

        [JsonProperty("pvp_rank")]
        public int PVPRank { get; private set; }

        [JsonProperty("category")]
        public LootBoxCategory Category { get; private set; }
    }
}
