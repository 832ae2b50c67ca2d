/*
 * Join-request refusal in which the declining clan member becomes the owner, while
 * DeclinedPlayerID names the refused applicant that ChatHistory matches against earlier join
 * requests.
 */
namespace TaltaTix.Hope.Clans
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    public class DeclinedEvent : ChatEvent
    {
        public const string ActionName = "DECLINE_JOIN_REQUEST";

        /// <summary>
        /// These private fields carry JsonProperty so opt-in deserialization fills them before
        /// OnDeserialized copies them into OwnerID and OwnerName.
        /// </summary>
        [JsonProperty("clan_member_player_id")]
        string clanMember;

        [JsonProperty("clan_member_player_name")]
        string clanName;

        public DeclinedEvent() { }

        public override Type EventType { get { return Type.RequestDecline; } }

        [JsonProperty("declined_player_name")]
        public string DeclinedName { get; private set; }

        [JsonProperty("declined_player_id")]
        public string DeclinedPlayerID { get; private set; }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            OwnerID = clanMember;
            OwnerName = clanName;
        }
    }
}
