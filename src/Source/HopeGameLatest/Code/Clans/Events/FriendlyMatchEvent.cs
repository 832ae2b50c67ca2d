/*
 * Friendly sparring request whose only field of its own is the integer request_remaining_time,
 * which has a public setter so it can be changed after deserialization.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class FriendlyMatchEvent : ChatEvent
    {
        public FriendlyMatchEvent() { }

        public override Type EventType { get { return Type.FriendlyMatchRequest; } }

        [JsonProperty("request_remaining_time")]
        public int RemainingTime { get; set; }

        public const string ActionName = "FRIENDLY_SPARRING_REQUEST";
    }
}
