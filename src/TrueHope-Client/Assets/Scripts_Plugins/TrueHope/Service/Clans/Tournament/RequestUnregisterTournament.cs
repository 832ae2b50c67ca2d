/*
 * Builds the unregister_tournament request, which sends only a clan id and gives
 * UnregisterTournamentData as its model type.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Tournament
{
    public class RequestUnregisterTournament : Backend.GameRequest
    {
        public struct Params
        {
            public string ClanID;
        }

        public RequestUnregisterTournament(Params param, Action<Response> responseCallback) : base(responseCallback)
        {
            string clanID = param.ClanID;
            // An empty clan id trips the assert but is still added, since the constructor has no
            // early return.
            Debug.Assert(!string.IsNullOrEmpty(clanID), "ClanID ID not assigned");
            this.AddParameter("clan_id", clanID);
        }

        public override Type ModelDataType => typeof(UnregisterTournamentData);

        public override string ActionName => "unregister_tournament";
    }
}
