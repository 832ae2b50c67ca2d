/*
 * Describes one tournament special mode: its ID, a description localization key, and the
 * SpecialModeType read from "special_setting".
 */
using Newtonsoft.Json;
using TaltaTix.Hope.MainGameplay.Tournament;

namespace TaltaTix.Hope.UserAuthentication
{
    public class TournamentSpecialModeData
    {
        [JsonProperty("special_mode_id")]
        public string SpecialModeID { get; private set; }

        [JsonProperty("localization_desc")]
        public string LocalizationDesc { get; private set; }

        [JsonProperty("special_setting")]
        public SpecialModeType SpecialModeType { get; private set; }
    }
}
