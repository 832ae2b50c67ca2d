/*
 * Builds the game-server call that takes the given player out of their clan. Only player_id is
 * sent, with no clan id. The reply's "user" object is read into LeaveClanResult.User.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Clans.Requests
{
    public class LeaveClanRequest : GameRequest
    {
        public override string ActionName { get { return "leave_clan"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(LeaveClanResult); } }

        public LeaveClanRequest(string PlayerId, Action<Response> response) : base(response)
        {
            AddParameter("player_id", PlayerId);
        }
    }

    public class LeaveClanResult : ResponseData
    {
        public LeaveClanResult()
        {
        }

        [JsonProperty("user")]
        public HopeUser User { get; private set; }
    }
}
