/*
 * Game server request that puts the player into the PVP or tournament matchmaking queue; the flag
 * only picks the action name, and no response model is parsed.
 */
using System;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Battle.Requests
{
    public class EnqueuePVPMatch : GameRequest
    {
        public EnqueuePVPMatch(string playerId, bool isTournament, Action<Response> response) : base(response)
        {
            AddParameter("player_id", playerId);

            this.isTournament = isTournament;
        }

        public override Type ModelDataType => null;
        public override string ActionName => isTournament ? "enqueue_tournament_match" : "enqueue_pvp_match";
        public override ConnectionType ConnectionType => ConnectionType.GameServer;

        private bool isTournament;
    }
}
