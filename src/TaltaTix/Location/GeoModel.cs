using Newtonsoft.Json;
using TaltaTix.Backend;

namespace TaltaTix.Location
{
    public class GeoModel : ResponseData
    {
        [JsonProperty("country_code")]
        public string CountryCode { get; set; }

        // UTC offset of the player's time zone in milliseconds, when the server knows it.
        [JsonProperty("time_zone")]
        public long? TimeZone { get; set; }
    }
}
