/*
 * Builds the game-server call that declines a join request, sending the requester id and the clan
 * member id. Unlike AcceptClanRequest, it sends no clan id. ModelDataType is null, so no typed
 * reply model is declared.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Clans.Requests
{
    public class DeclineClanRequest : GameRequest
    {
        public override string ActionName { get { return "decline_join_request"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return null; } }
        
        public DeclineClanRequest(Params param, Action<Response> response) : base(response)
        {
            AddParameter("requester_id", param.RequesterId);
            AddParameter("clan_member_id", param.ClanMemberId);
        }

        public struct Params
        {
            public string ClanMemberId;
            public string RequesterId;
        }
    }
}
