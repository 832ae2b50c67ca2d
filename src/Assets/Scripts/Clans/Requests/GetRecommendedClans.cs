/*
 * Asks the game server for the clans recommended to a player. The reply's "recommended_clans"
 * array becomes RecommendedClans, which is null if the key is absent.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Clans.Requests
{
    public class GetRecommendedClans : GameRequest
    {
        public override string ActionName { get { return "get_recommended_clans"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(GetRecommendedClansResult); } }

        /// <summary>
        /// PlayerID is the only parameter and is not checked here.
        /// </summary>
        public GetRecommendedClans(Params param, Action<Response> response) : base(response)
        {
            AddParameter("player_id", param.PlayerID);
        }

        public struct Params
        {
            public string PlayerID;
        }
    }

    public class GetRecommendedClansResult : ResponseData
    {
        public GetRecommendedClansResult() { }

        [JsonProperty("recommended_clans")]
        public ClanSearchResultData[] RecommendedClans { get; private set; }
    }
}
