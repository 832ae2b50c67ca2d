/*
 * Pairs a chat event type with the localization key of its message, read from JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TaltaTix.Hope.Clans;

namespace TaltaTix.Hope.UserAuthentication
{
    public class ChatActivity
    {
        /// <summary>
        /// StringEnumConverter reads the status as the enum member's name in ChatEvent.Type.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ChatEvent.Type Status { get; private set; }

        [JsonProperty("localization_key")]
        public string LocalizationKey { get; private set; }
    }
}
