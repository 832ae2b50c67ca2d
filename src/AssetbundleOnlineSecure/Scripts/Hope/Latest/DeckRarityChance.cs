/*
 * Gives the deck draw chance for one rarity; the chance is read through StringFPConverter into a
 * TrueSync FP.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.Utilities;
using TrueSync;

namespace TaltaTix.Hope.UserAuthentication
{
    public class DeckRarityChance
    {
        [JsonProperty("rarity")]
        public Rarity Rarity { get; private set; }
        
        [JsonProperty("chance"), JsonConverter(typeof(StringFPConverter))]
        public FP Chance { get; private set; }
    }
}
