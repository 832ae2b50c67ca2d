/*
 * Builds the game-server call that removes a member from a clan, sending the target's and the
 * requester's player ids. The reply is parsed as KickMemberResponse, whose KickUser comes from the
 * "user" field.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Clans.Requests
{
    public class KickMemberRequest : GameRequest
    {
        public override string ActionName { get { return "kick_clan_member"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(KickMemberResponse); } }

        public KickMemberRequest(Params param, Action<Response> response) : base(response)
        {
            AddParameter("kicked_player_id", param.TargetID);
            AddParameter("requester_player_id", param.RequesterID);
        }

        public struct Params
        {
            public string TargetID;
            public string RequesterID;
        }
    }

    public class KickMemberResponse : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser KickUser { get; private set; }

        public KickMemberResponse()
        {
        }
    }
}
