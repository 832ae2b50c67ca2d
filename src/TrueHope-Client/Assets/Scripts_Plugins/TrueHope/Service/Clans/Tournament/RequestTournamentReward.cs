/*
 * Builds the get_tournament_reward request for one tournament, with TournamentRewardResponse as
 * its model type.
 */
using System;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Tournament
{
    public class RequestTournamentReward : Backend.GameRequest
    {
        public struct Params
        {
            public string TournamentID;
        }

        public RequestTournamentReward(Params param, Action<Backend.Response> responseCallback): base(responseCallback)
        {
            string tournamentID = param.TournamentID;
            // Only the tournament id comes from Params; the player and clan ids are read from the
            // current player's profile, so the profile must be loaded and the player must be in a
            // clan, or empty ids trip the asserts and are still sent.
            string playerID = PlayerManagement.CurrentPlayer.Profile.PlayerId;
            string clanID = PlayerManagement.CurrentPlayer.Profile.ClanID;
            
            Debug.Assert(!string.IsNullOrEmpty(tournamentID), "TournamentID must be set");
            Debug.Assert(!string.IsNullOrEmpty(playerID), "PlayerID must be set");
            Debug.Assert(!string.IsNullOrEmpty(clanID), "ClanID must be set");

            this.AddParameter("player_id", playerID);
            this.AddParameter("clan_id", clanID);
            
            this.AddParameter("tournament_id", tournamentID);
        }

        public override Type ModelDataType => typeof(TournamentRewardResponse);

        public override string ActionName => "get_tournament_reward";
    }
}
