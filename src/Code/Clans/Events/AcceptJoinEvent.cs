/*
 * Event for an accepted join request that carries the new member's name and id; ChatHistory
 * exempts its type from the own-message check in IsFiltered.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class AcceptJoinEvent : ChatEvent
    {
        public AcceptJoinEvent() { }

        public override Type EventType { get { return Type.AcceptJoinRequest; } }

        [JsonProperty("new_member_name")]
        public string NewMemberName { get; private set; }

        [JsonProperty("new_member_id")]
        public string NewMemberID { get; private set; }

        public const string ActionName = "ACCEPT_JOIN_REQUEST";
    }
}
