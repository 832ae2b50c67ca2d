/*
 * Holds the JSON shapes for clan tournament results: each member's contribution, each round's
 * result with its opponent clan and MVP, and the MVP's own record. Newtonsoft.Json fills each
 * property through its JsonProperty name, and the setters are private, so other code can only read
 * the values after deserialization. MVPInfo adds two helpers: GetBattleData turns the win, lose
 * and draw counts into a cached dictionary, and GetBattlePlayed adds up that dictionary's values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Tournament
{
    /// <summary>
    /// One clan member's share of the tournament, with level, rating, battles and score read as
    /// long.
    /// </summary>
    public class ClanMemberContributeData
    {
        [JsonProperty("player_id")] public string PlayerID { get; private set; }
        [JsonProperty("name")] public string PlayerName { get; private set; }
        [JsonProperty("level")] public long PlayerLevel { get; private set; }
        [JsonProperty("pvp_rating")] public long PVPRating { get; private set; }
        [JsonProperty("total_battle_played")] public long TotalBattlePlayed { get; private set; }
        [JsonProperty("tournament_score")] public long TournamentScore { get; private set; }
    }

    /// <summary>
    /// Result of one tournament round for the clan, with the opponent clan and the round MVP nested
    /// inside it.
    /// </summary>
    public class TournamentRoundResult
    {
        /// <summary>
        /// Round result
        /// </summary>
        [JsonProperty("round_result")] public BattleWinState RoundResult { get; private set; }

        /// <summary>
        /// Match round
        /// </summary>
        [JsonProperty("round")] public int Round { get; private set; }

        /// <summary>
        /// Clan round victory count
        /// </summary>
        [JsonProperty("tournament_score")] public int TournamentScore { get; private set; }

        /// <summary>
        /// Round battle played by clan
        /// </summary>
        [JsonProperty("tournament_matches_played")] public int TournamentMatchesPlayed { get; private set; }

        /// <summary>
        /// MVP story parameter here
        /// </summary>
        [JsonProperty("mvp_info")] public MVPInfo MVP { get; private set; }
    	
        /// <summary>
        /// Win matches
        /// </summary>
        [JsonProperty("win_matches")] public int WinMatches { get; private set; }
        
        /// <summary>
        /// Lose matches
        /// </summary>
        [JsonProperty("lose_matches")] public int LoseMatches { get; private set; }
        
        /// <summary>
        /// Draw matches
        /// </summary>
        [JsonProperty("draw_matches")] public int DrawMatches { get; private set; }

        /// <summary>
        /// Opponent clan data
        /// </summary>
        [JsonProperty("round_opponent_clan")] public TournamentClanResultData OpponentClanData { get; private set; }
    }

    /// <summary>
    /// Short view of a clan inside a round result, used for the opponent, with its badge as a
    /// ClanBadgeData object.
    /// </summary>
    public class TournamentClanResultData
    {
        [JsonProperty("clan_id")] public string ClanID { get; private set; }
        [JsonProperty("clan_name")] public string ClanName { get; private set; }
        [JsonProperty("clan_badge")] public ClanBadgeData ClanBadge { get; private set; }
        [JsonProperty("tournament_score")] public int TournamentScore { get; private set; }
    }

    /// <summary>
    /// Record of the round MVP; its win, lose and draw counts feed the two helper methods below.
    /// </summary>
    public class MVPInfo
    {
        [JsonProperty("player_id")] public string PlayerID { get; private set; }
        [JsonProperty("player_name")] public string PlayerName { get; private set; }
        [JsonProperty("level")] public int PlayerLevel { get; private set; }
        [JsonProperty("pvp_rating")] public long PVPRating { get; private set; }
        [JsonProperty("win_matches")] public int WinMatches { get; private set; }
        [JsonProperty("lose_matches")] public int LoseMatches { get; private set; }
        [JsonProperty("draw_matches")] public int DrawMatches { get; private set; }
        [JsonProperty("clan_id")] public string ClanID { get; private set; }
        [JsonProperty("clan_name")] public string ClanName { get; private set; }
        [JsonProperty("clan_badge")] public ClanBadgeData ClanBadge { get; private set; }
        [JsonProperty("tournament_score")] public int TournamentScore { get; private set; }

        /// <summary>
        /// Cache for GetBattleData, null until that method is first called.
        /// </summary>
        private Dictionary<BattleWinState, int> battleData;

        public Dictionary<BattleWinState, int> GetBattleData()
        {
            // The dictionary is built once, on the first call, from the counts as they are at that
            // moment, and the same instance is returned afterwards, so a caller that edits it also
            // changes what GetBattlePlayed adds up.
            if (battleData == null)
            {
                battleData = new Dictionary<BattleWinState, int>();
                battleData.Add(BattleWinState.Win, WinMatches);
                battleData.Add(BattleWinState.Lose, LoseMatches);
                battleData.Add(BattleWinState.Draw, DrawMatches);
            }

            return battleData;
        }

        public int GetBattlePlayed()
        {
            // Adds up the three counts through the cached dictionary, so 5 wins, 2 losses and 1
            // draw give 8.
            int battleAmount = 0;
            var battleResult = GetBattleData();
            foreach (var result in battleResult)
            {
                battleAmount += result.Value;
            }

            return battleAmount;
        }
    }
}
