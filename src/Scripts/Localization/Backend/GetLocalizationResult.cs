/*
 * Response payload for GetLocalization; Newtonsoft fills the private setters from the snake_case
 * JSON fields named in the attributes: the version, an update flag and the key-to-text map.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;

namespace TaltaTix.Localization
{
    public class GetLocalizationResult : ResponseData
    {
        public GetLocalizationResult()
        {
        }

        [JsonProperty("localization_version")]
        public int LocalizationVersion { get; private set; }

        [JsonProperty("has_update")]
        public bool HasUpdate { get; private set; }

        [JsonProperty("localization")]
        public Dictionary<string, string> LocalizationDictionary { get; private set; }
    }
}
