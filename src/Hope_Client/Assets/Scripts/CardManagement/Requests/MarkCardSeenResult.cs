/*
 * Reply model for mark_card_seen, whose JSON cards array is read into player cards.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.CardManagement.Requests {
    public class MarkCardSeenResult : ResponseData {
        [JsonProperty("cards")]
        public PlayerCard[] Cards { get; set; }
    }
}
