/*
 * Defines a game-server request that sends a social account ID as facebook_id under the
 * check_social_account action, and the result type that carries the player_id the server returns
 * for that account.
 */
using TaltaTix.Backend;
using Newtonsoft.Json;
using System;

namespace TaltaTix.Hope.SocialManagement.Requests
{
    public class CheckSocialAccount : GameRequest
    {
        public CheckSocialAccount(string socialID, Action<Response> response) : base(response)
        {
            this.AddParameter("facebook_id", socialID);
        }

        public override string ActionName { get { return "check_social_account"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(CheckLinkResult); } }
    }

    public class CheckLinkResult : ResponseData
    {
        [JsonProperty("player_id")]
        public string PlayerID { get; private set; }
    }

}
