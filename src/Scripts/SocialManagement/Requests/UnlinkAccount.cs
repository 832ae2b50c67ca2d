/*
 * Builds the unlink_account request for the game server, sending the player ID and Facebook ID as
 * player_id and facebook_id. It also defines the result: the user object the server returns under
 * the user key. The response callback passed in is handed on to the GameRequest base.
 */
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using Newtonsoft.Json;
using System;

namespace TaltaTix.Hope.SocialManagement.Requests
{
    public class UnlinkAccount : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public string FacebookID;
        }

        public UnlinkAccount(Params param, Action<Response> response) : base(response)
        {
            this.AddParameter("player_id", param.PlayerID);
            this.AddParameter("facebook_id", param.FacebookID);
        }

        public override string ActionName { get { return "unlink_account"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(UnlinkAccountResult); } }
    }

    public class UnlinkAccountResult : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }
    }

}
