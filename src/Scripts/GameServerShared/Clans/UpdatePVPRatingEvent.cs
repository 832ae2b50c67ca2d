/*
 * Chat event carrying an updated PVP rating, matched by its action name.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;
    
    public class UpdatePVPRatingEvent : ChatEvent
    {
        public const string ActionName = "UPDATED_PVP_RATING";
        
        public UpdatePVPRatingEvent() { }
        
        /// <summary>
        /// Read from the updated_pvp_rating key as a long, and set only through JSON
        /// deserialization.
        /// </summary>
        [JsonProperty("updated_pvp_rating")]
        public long UpdatedPVPRating { get; private set; }
        
        public override Type EventType => Type.UpdatedPVPRating;
    }
}
