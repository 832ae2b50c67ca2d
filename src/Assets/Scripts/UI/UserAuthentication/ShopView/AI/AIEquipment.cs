/*
 * Holds one AI opponent's loadout row from JSON: identity, level, rating, card level, six
 * equipment slots and an eight-card deck, each stored as its own string column.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary>
    /// AI Equipment
    /// </summary>
    public class AIEquipment
    {
        [JsonProperty("ai_number")]
        public long AiNumber { get; private set; }

        [JsonProperty("ai_level")]
        public long Level { get; private set; }

        [JsonProperty("ai_name")]
        public string Name { get; private set; }

        [JsonProperty("ai_pvp_rating")]
        public long PVPRating { get; private set; }
    
        [JsonProperty("card_level")]
        public long CardLevel { get; private set; }

        /// <summary>
        /// The six equipment slots are separate properties, each bound to its own key, so a slot
        /// added to the table needs a new property and JsonProperty here; an absent column leaves
        /// the string null.
        /// </summary>
        [JsonProperty("equipment_slot1")]
        public string EquipmentSlot1 { get; private set; }

        [JsonProperty("equipment_slot2")]
        public string EquipmentSlot2 { get; private set; }

        [JsonProperty("equipment_slot3")]
        public string EquipmentSlot3 { get; private set; }

        [JsonProperty("equipment_slot4")]
        public string EquipmentSlot4 { get; private set; }

        [JsonProperty("equipment_slot5")]
        public string EquipmentSlot5 { get; private set; }

        [JsonProperty("equipment_slot6")]
        public string EquipmentSlot6 { get; private set; }

        /// <summary>
        /// Deck entries follow the same one-property-per-column pattern as the equipment slots,
        /// numbered 1 to 8 to match the table keys.
        /// </summary>
        [JsonProperty("card_deck_1")]
        public string CardDeck1 { get; private set; }

        [JsonProperty("card_deck_2")]
        public string CardDeck2 { get; private set; }

        [JsonProperty("card_deck_3")]
        public string CardDeck3 { get; private set; }

        [JsonProperty("card_deck_4")]
        public string CardDeck4 { get; private set; }

        [JsonProperty("card_deck_5")]
        public string CardDeck5 { get; private set; }

        [JsonProperty("card_deck_6")]
        public string CardDeck6 { get; private set; }

        [JsonProperty("card_deck_7")]
        public string CardDeck7 { get; private set; }

        [JsonProperty("card_deck_8")]
        public string CardDeck8 { get; private set; }
    }
}
