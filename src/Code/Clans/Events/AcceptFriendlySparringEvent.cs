/*
 * Server event of type AcceptFriendlyMatch, mapped from ACCEPT_FRIENDLY_SPARRING_REQUEST, carrying
 * an id and a name read from the challenged_id and challenged_name keys.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class AcceptFriendlySparringEvent : ChatEvent
    {
        public AcceptFriendlySparringEvent() { }

        public override Type EventType { get { return Type.AcceptFriendlyMatch; } }

        [JsonProperty("challenged_id")]
        public string ChallengerID { get; private set; }

        [JsonProperty("challenged_name")]
        public string ChallengerName { get; private set; }

        public const string ActionName = "ACCEPT_FRIENDLY_SPARRING_REQUEST";
    }
}
