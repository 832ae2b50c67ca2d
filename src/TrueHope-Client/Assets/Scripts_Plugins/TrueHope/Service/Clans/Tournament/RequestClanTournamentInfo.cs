/*
 * Builds the get_clan_tournament_info request: the constructor copies the clan, tournament and
 * player ids from Params into the clan_id, tournament_id and player_id parameters, and the
 * overrides give ClanTournamentInfo as the model type.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Tournament
{
    public class RequestClanTournamentInfo : Backend.GameRequest
    {
        public struct Params
        {
            public string ClanID;
            public string TournamentID;
            public string PlayerID;
        }

        public RequestClanTournamentInfo(Params param, Action<Backend.Response> responseCallback) : base(responseCallback)
        {
            // The asserts never return early, so an empty id still gets added.
            Debug.Assert(!string.IsNullOrEmpty(param.ClanID), "Clan id incorrect");
            Debug.Assert(!string.IsNullOrEmpty(param.TournamentID), "Tournament id incorrect");
            Debug.Assert(!string.IsNullOrEmpty(param.PlayerID), "Player id incorrect");

            AddParameter("clan_id", param.ClanID);
            AddParameter("tournament_id", param.TournamentID);
            AddParameter("player_id", param.PlayerID);
        }
    
        public override Type ModelDataType => typeof(ClanTournamentInfo);
        public override string ActionName => "get_clan_tournament_info";
    }
}
