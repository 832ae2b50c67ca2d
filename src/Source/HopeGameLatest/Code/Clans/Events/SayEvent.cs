/*
 * Chat line used in both directions; the action field defaults to CHAT_SAY so a serialized
 * outgoing message names its own action.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class SayEvent : ChatEvent
    {
        public SayEvent() { }

        [JsonProperty("action")]
        string action = ActionName;

        [JsonProperty("user_message")]
        public string UserMessage { get; set; } // incoming and outgoing

        [JsonProperty("role")]
        public Role Role { get; set; } // outgoing

        public override Type EventType { get { return Type.Say; } }

        public const string ActionName = "CHAT_SAY";
    }
}
