/*
 * Maps one card preset entry from JSON: the owning player id and the card's code.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
    public class CardPresetElement
    {
        [JsonProperty("player_id")]
        public string PlayerID { get; private set; }

        [JsonProperty("card_code")]
        public string GameDataID { get; private set; }
    }
}
