/*
 * Clan record deserialized from JSON using the property names below. Setters are private, so after
 * loading only UpdateInfo and the two tournament setters change it; Clan builds its member list
 * from MembersData.
 */
using TaltaTix.Backend;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace TaltaTix.Hope.Clans
{
    public class ClanData : ResponseData
    {
        public ClanData() { }

        /// <summary>
        /// Copies clan info and tournament fields from a server record of the same clan. ID,
        /// ForceEndedTournamentID and MembersData are left unchanged, because members are tracked
        /// by Clan.
        /// </summary>
        public void UpdateInfo(ClanData data)
        {
            Debug.Assert(data.ID == ID, "Modifying clan ID doesn't match!");

            Name = data.Name;
            Description = data.Description;
            Badge = data.Badge;
            Country = data.Country;
            PvpRatingRequired = data.PvpRatingRequired;
            TournamentID = data.TournamentID;
            TournamentWon = data.TournamentWon;
            Type = data.Type;
        }

        public void SetTournamentID(string tournamentID)
        {
            TournamentID = tournamentID;
        }

        public void SetForceEndedTournamentID(string tournamentID)
        {
            ForceEndedTournamentID = tournamentID;
        }

        [JsonProperty("clan_id")]
        public string ID { get; private set; }

        [JsonProperty("clan_name")]
        public string Name { get; private set; }

        [JsonProperty("clan_description")]
        public string Description { get; private set; }

        [JsonProperty("clan_badge")]
        public ClanBadgeData Badge { get; private set; }

        [JsonProperty("clan_country")]
        public string Country { get; private set; }

        [JsonProperty("clan_pvp_rating_required")]
        public long PvpRatingRequired { get; private set; }

        /// <summary>
        /// Null or empty means the clan is not registered in a tournament;
        /// Clan.CanReduceMemberCount tests it that way.
        /// </summary>
        [JsonProperty("tournament_id")]
        public string TournamentID { get; private set; }

        /// <summary>
        /// Set by Clan when a tournament is unregistered and cleared to empty on registration.
        /// </summary>
        [JsonProperty("force_ended_tournament_id")]
        public string ForceEndedTournamentID { get; private set; }

        [JsonProperty("tournament_won")]
        public int TournamentWon { get; private set; }

        [JsonProperty("clan_type")]
        public ClanType Type { get; private set; }

        [JsonProperty("clan_members")]
        public List<ClanMemberData> MembersData { get; private set; }
    }
}
