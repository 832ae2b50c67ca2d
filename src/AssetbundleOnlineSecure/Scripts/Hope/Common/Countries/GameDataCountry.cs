/*
 * Holds a country name and country code pair, read from JSON or built in code, plus two reserved
 * codes for the special entries "ANY" and "INTERNATIONAL".
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
    public class GameDataCountry
    {
        public const string AnyCountryCode = "ANY";
        public const string InternationalCountryCode = "INTERNATIONAL";

        /// <summary>
        /// The parameterless constructor is the one Newtonsoft uses when reading, and it then sets
        /// the private setters; the two-argument one is for entries built in code.
        /// </summary>
        public GameDataCountry() { }

        public GameDataCountry(string country, string countryCode)
        {
            Country = country;
            CountryCode = countryCode;
        }

        [JsonProperty("country")]
        public string Country { get; private set; }

        [JsonProperty("country_code")]
        public string CountryCode { get; private set; }

    }
}
