/*
 * Builds the game-server call that sets a member's role, sending the target id, the requester id
 * and the new role as a decimal string. The reply's "clan_members" array is read into ClanMembers.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Clans.Requests
{
    public class ChangeMemberRoleRequest : GameRequest
    {
        public override string ActionName { get { return "change_member_role"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(ChangeMemberRoleResponse); } }

        public ChangeMemberRoleRequest(Params param, Action<Response> response) : base(response)
        {
            AddParameter("change_role_player_id", param.TargetID);
            AddParameter("requester_player_id", param.RequesterID);
            AddParameter("new_role", param.Role.ToString());
        }

        public struct Params
        {
            public string TargetID;
            public string RequesterID;
            /// <summary>
            /// Role is a plain int, and nothing here checks it against the Role type. It is sent
            /// through int.ToString, so 2 becomes "2".
            /// </summary>
            public int Role;
        }
    }

    public class ChangeMemberRoleResponse : ResponseData
    {
        [JsonProperty("clan_members")]
        public ClanMemberData[] ClanMembers { get; private set; }
    }
}
