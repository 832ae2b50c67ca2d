/*
 * Builds the register_tournament request, which sends player, clan and tournament ids and gives
 * RegisterTournamentData as its model type.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Tournament
{
    public class RequestRegisterTournament : Backend.GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public string ClanID;
            public string TournamentID;
        }

        public RequestRegisterTournament(Params param, Action<Response> responseCallback) : base(responseCallback)
        {
            // player_id comes from the current player's profile, so Params.PlayerID is never read,
            // and the profile must be loaded before this request is built.
            string playerID = PlayerManagement.CurrentPlayer.Profile.PlayerId;
            Debug.Assert(!string.IsNullOrEmpty(playerID), "Player ID not assigned");
            this.AddParameter("player_id", playerID);

            // Clan and tournament ids come from Params and are added even when an assert fails,
            // since nothing returns early.
            string clanID = param.ClanID;
            Debug.Assert(!string.IsNullOrEmpty(clanID), "ClanID ID not assigned");
            this.AddParameter("clan_id", clanID);

            string tournamentID = param.TournamentID;
            Debug.Assert(!string.IsNullOrEmpty(tournamentID), "TournamentID ID not assigned");
            this.AddParameter("tournament_id", tournamentID);
        }

        public override Type ModelDataType => typeof(RegisterTournamentData);

        public override string ActionName => "register_tournament";
    }
}
