/*
 * Json.NET models for the matchmaking result sent by the game server: the two player ids, the room
 * to join, an optional tournament id and per-player loadout data keyed by player id. The
 * ActionName constants are the server event names that MatchmakingService listens for.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Battle
{
    public class MatchmakingData : ResponseData
    {
        public const string ActionName = "START_MATCH";
        public const string TournamentActionName = "START_TOURNAMENT_MATCH";

        [JsonProperty("player_id")]
        public string PlayerId { get; set; }

        [JsonProperty("opponent_id")]
        public string OpponentId { get; set; }

        [JsonProperty("data")]
        public Dictionary<string, MatchmakingUserData> Data { get; set; }

        [JsonProperty("room_id")]
        public string RoomId { get; set; }

        [JsonProperty("tournament_id")]
        public string TournamentId { get; set; }

        /// <summary>
        /// Both lookups use the Dictionary indexer, so they throw KeyNotFoundException when Data
        /// lacks the id.
        /// </summary>
        public MatchmakingUserData PlayerData => Data[PlayerId];
        public MatchmakingUserData OpponentData => Data[OpponentId];
    }
    public class MatchmakingUserData
    {
        [JsonProperty("equipment")]
        public List<PlayerEquipment> Equipments { get; set; }

        [JsonProperty("cards")]
        public List<PlayerCard> Cards { get; set; }

        [JsonProperty("user")]
        public HopeUser User { get; set; }

        [JsonProperty("presets")]
        public Dictionary<int, EquipmentPresetElement[]> EquipmentPresets { get; set; }

        /// <summary>
        /// Json.NET can still fill the private setter because the property carries JsonProperty.
        /// </summary>
        [JsonProperty("card_presets")]
        public Dictionary<int, CardPresetElement[]> CardPresets { get; private set; }

        [JsonProperty("clan_info")]
        public readonly ClanSearchResultData ClanInfo;
    }
}
