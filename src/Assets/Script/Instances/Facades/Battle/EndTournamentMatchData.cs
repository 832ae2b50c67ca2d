/*
 * Holds the parsed reply of end_tournament_match: the updated user, rewards, the clan's total
 * tournament score and the player's clan member record.
 */
using TaltaTix.Backend;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UserAuthentication;
using Newtonsoft.Json;

namespace TaltaTix.Hope.Battle
{
    public class EndTournamentMatchData : ResponseData
    {
        public EndTournamentMatchData() { }
        [JsonProperty("clan_member")] 
        public ClanMemberData ClanMember { get; private set; } 
        [JsonProperty("rewards")] 
        public BattleRewards Rewards { get; private set; }
        [JsonProperty("clan_total_score")] 
        public long ClanTotalScore { get; private set; } 
        [JsonProperty("user")] 
        public HopeUser User { get; private set; }
    }
}
