/*
 * Chat event for a tournament unregistration, matched by its action name and carrying the
 * tournament ID.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class TournamentUnregisterEvent : ChatEvent
    {
        public const string ActionName = "UNREGISTERED_TOURNAMENT";

        public TournamentUnregisterEvent() { }

        /// <summary>
        /// The key differs from the registration event's, so the two payloads are read under
        /// different names.
        /// </summary>
        [JsonProperty("unregistered_tournament_id")]
        public string TournamentID { get; private set; }
    
        public override Type EventType => Type.TournamentUnregistered;
    }
}
