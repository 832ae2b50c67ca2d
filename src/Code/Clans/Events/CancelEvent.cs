/*
 * Event for a withdrawn join request; ChatHistory drops an earlier join request when a later
 * CancelEvent has the same OwnerID.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class CancelEvent : ChatEvent
    {
        public CancelEvent() { }

        public override Type EventType { get { return Type.RequestCancel; } }

        [JsonProperty("player_name")]
        public string CancelName { get; private set; }

        public const string ActionName = "CANCEL_JOIN_REQUEST";
    }
}
