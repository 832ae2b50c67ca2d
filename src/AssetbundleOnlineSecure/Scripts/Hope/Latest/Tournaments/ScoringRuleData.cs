/*
 * Describes one tournament scoring rule: its ID, a description localization key, and the
 * ScoringRuleType read from "rule_setting".
 */
using Newtonsoft.Json;
using TaltaTix.Hope.MainGameplay.Tournament;

namespace TaltaTix.Hope.UserAuthentication
{
    public class TournamentRuleData
    {
        [JsonProperty("rule_id")]
        public string RuleID { get; private set; }

        [JsonProperty("localization_desc")]
        public string LocalizationDesc { get; private set; }

        [JsonProperty("rule_setting")]
        public ScoringRuleType RuleType { get; private set; }
    }
}
