/*
 * Holds the player's clan tournament state as read from a server reply: current round scores, the
 * opponent clan, per-round results, contributions and the final leaderboard. After
 * deserialization, ranks are assigned to FinalResults by array position. The getter methods read
 * from these members and assert that the data they need exists; when it does not, the next access
 * fails.
 */
using Newtonsoft.Json;
using System.Linq;
using TaltaTix.Backend;
using TaltaTix.Hope.Battle;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Tournament
{
    public class ClanTournamentInfo : ResponseData
    {
        public ClanTournamentInfo() { }

        [JsonProperty("player_clan_current_round_score")]
        public int PlayerClanCurrentRoundScore { get; private set; }

        [JsonProperty("opponent_clan_current_round_score")]
        public int OpponentClanCurrentRoundScore { get; private set; }

        [JsonProperty("opponent_clan")]
        public ClanData OpponentClanData { get; private set; }

        [JsonProperty("player_clan_tournament_round_result")]
        public TournamentRoundResult[] PlayerClanTournamentRoundResults { get; private set; }

        [JsonProperty("tournament_ended_mvp")]
        public MVPInfo TournamentEndedMVP { get; private set; }

        [JsonProperty("player_clan_contribution")]
        public ClanMemberContributeData[] PlayerClanContributes { get; private set; }

        [JsonProperty("opponent_clan_contribution")]
        public ClanMemberContributeData[] OpponentClanContributes { get; private set; }

        [JsonProperty("final_results")]
        public TournamentLeaderboardItem[] FinalResults { get; private set; }

        [JsonProperty("player_clan_final_result")]
        public TournamentLeaderboardItem PlayerClanFinalResult { get; private set; }

        [JsonProperty("player_previous_round_contribution")]
        public ClanMemberContributeData PlayerPreviousRoundContribution { get; private set; }

        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Ranks come from array order, so the server's list order is the ranking: index 0 gets
            // rank 1 and index 2 gets rank 3.
            if(FinalResults != null)
            {
                for(int i = 0; i < FinalResults.Length; ++i)
                {
                    FinalResults[i].Rank = i + 1;
                }
            }
        }

        public int GetTotalTournamentScore()
        {
            // Debug.Assert only logs, so a null PlayerClanFinalResult still reaches the next line
            // and throws there.
            Debug.Assert(PlayerClanFinalResult != null, "Tournament doesn't finished");
            // A null TotalScore yields 0 through GetValueOrDefault.
            return PlayerClanFinalResult.TotalScore.GetValueOrDefault();
        }

        public int GetLastRoundContributedPoints()
        {
            Debug.Assert(PlayerClanTournamentRoundResults != null, "tournament round doesn't finished");
            // Uses the final array entry as the latest round; an empty array makes Last() throw
            // InvalidOperationException.
            return PlayerClanTournamentRoundResults.Last().TournamentScore;
        }

        public Hope.Battle.BattleWinState GetLastRoundResult()
        {
            Debug.Assert(PlayerClanTournamentRoundResults != null, "tournament round doesn't finished");
            return PlayerClanTournamentRoundResults.Last().RoundResult;
        }

        public int GetPlayerPreviousRoundContributed()
        {
            Debug.Assert(PlayerPreviousRoundContribution != null, "previous round doesn't finished");
            return (int)PlayerPreviousRoundContribution.TournamentScore;
        }

        public int GetTournamentTotalRoundResultCount(Hope.Battle.BattleWinState result)
        {
            Debug.Assert(PlayerClanTournamentRoundResults != null, "round results shouldn't be null");
            // Counts the rounds with the given outcome; for example, three rounds of which two
            // match the result gives 2.
            return PlayerClanTournamentRoundResults.Where(x => x.RoundResult == result).Count();
        }

        public string GetCurrentRoundMVPPlayerID()
        {
            Debug.Assert(PlayerClanTournamentRoundResults != null, "tournament round doesn't finished");
            // Last() is evaluated twice, and an empty string is returned when the final round has
            // no MVP.
            return PlayerClanTournamentRoundResults.Last().MVP != null ? PlayerClanTournamentRoundResults.Last().MVP.PlayerID : string.Empty;
        }
    }
}
