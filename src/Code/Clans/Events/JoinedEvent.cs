/*
 * Broadcast of a player joining the clan; after deserialization the joining member's id and name
 * become the event's owner.
 */
namespace TaltaTix.Hope.Clans
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    public class JoinedEvent : ChatEvent
    {
        public JoinedEvent() { }

        public override Type EventType { get { return Type.Joined; } }

        [JsonProperty("new_member")]
        public ClanMemberData ClanMemberData { get; private set; }

        public const string ActionName = "JOINED_CLAN_BROADCAST";

        /// <summary>
        /// Runs after Json.NET fills the properties and needs new_member in the payload, since a
        /// null ClanMemberData makes this callback throw.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            OwnerID = ClanMemberData.PlayerID;
            OwnerName = ClanMemberData.PlayerName;
        }
    }
}
