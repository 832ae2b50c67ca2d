/*
 * Describes a player's request to join a clan. It is filled from JSON or built locally with a
 * status; ClanName is set only by deserialization.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerClanJoinRequest
    {
        public PlayerClanJoinRequest(string clanID, string playerID, JoinRequestStatus status)
        {
            PlayerID = playerID;
            ClanID = clanID;
            RequestStatus = status;
        }

        /// <summary>
        /// The explicit numbers fix the integer that each status maps to; for example, Sent is 1.
        /// </summary>
        public enum JoinRequestStatus
        {
            Joined = 0,
            Sent = 1,
            Declined = 2
        }

        [JsonProperty("player_id")]
        public string PlayerID { get; private set; }

        [JsonProperty("clan_id")]
        public string ClanID { get; private set; }

        [JsonProperty("clan_name")]
        public string ClanName { get; private set; }

        [JsonProperty("request_status")]
        public JoinRequestStatus RequestStatus { get; private set; }
    }
}
