/*
 * Fetches one clan's details from the game server by clan id. The reply's "clan" object is read
 * into GetClanInfoResult.Clan.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Clans.Requests
{
    public class GetClanInfo : GameRequest
    {
        public override string ActionName { get { return "get_clan_info"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(GetClanInfoResult); } }

        public GetClanInfo(Params param, Action<Response> response) : base(response)
        {
            // The id is passed on unchecked, so an empty id still builds a request.
            AddParameter("clan_id", param.ClanId);
        }

        public struct Params
        {
            public string ClanId;
        }
    }

    public class GetClanInfoResult : ResponseData
    {
        public GetClanInfoResult() { }

        [JsonProperty("clan")]
        public ClanData Clan { get; private set; }
    }
}
