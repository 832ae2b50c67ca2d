/*
 * Builds the game-server call that withdraws a player's join request to a clan, together with its
 * reply type. The reply carries a status code string, and IsOk compares that code against "OK".
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Clans.Requests
{
    public class CancelClanRequest : GameRequest
    {
        public override string ActionName { get { return "cancel_clan_request"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(CancelClanRequestResult); } }

        public CancelClanRequest(Params param, Action<Response> response) : base(response)
        {
            AddParameter("clan_id", param.ClanId);
            AddParameter("player_id", param.PlayerId);
        }

        public struct Params
        {
            public string ClanId;
            public string PlayerId;
        }
    }

    public class CancelClanRequestResult : ResponseData
    {
        private const string codeValueOk = "OK";
        public CancelClanRequestResult() { }

        [JsonProperty("code")]
        public string Code { get; private set; }

        /// <summary>
        /// This is an exact, case-sensitive string comparison: "ok" or a missing code (null) gives
        /// false.
        /// </summary>
        public bool IsOk()
        {
            return Code == codeValueOk;
        }
    }
}
