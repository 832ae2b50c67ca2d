/*
 * Chat event for a tournament registration, matched by its action name and carrying the tournament
 * ID.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class TournamentRegisterEvent : ChatEvent
    {
        public const string ActionName = "REGISTERED_TOURNAMENT";

        public TournamentRegisterEvent() { }

        /// <summary>
        /// Json.NET fills this from the tournament_id key even though the setter is private.
        /// </summary>
        [JsonProperty("tournament_id")]
        public string TournamentID { get; private set; }
    
        public override Type EventType => Type.TournamentRegistered;
    }
}
