/*
 * Builds the game-server call that accepts a pending join request to a clan and defines the shape
 * of its reply. The constructor copies the three ids from Params into request parameters. The
 * reply is read as AcceptClanRequestResult, whose Clan property is filled from the "clan" field.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Requests
{
    public class AcceptClanRequest : GameRequest
    {
        public override string ActionName { get { return "accept_clan_request"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(AcceptClanRequestResult); } }

        public AcceptClanRequest(Params param, Action<Response> response) : base(response)
        {
            AddParameter("clan_id", param.ClanId);
            AddParameter("requester_id", param.RequesterId);
            AddParameter("clan_member_id", param.ClanMemberId);
        }
        /// <summary>
        /// The ids are sent as given; none is checked for null or empty here.
        /// </summary>
        public struct Params
        {
            public string ClanId;
            public string ClanMemberId;
            public string RequesterId;
        }
    }

    public class AcceptClanRequestResult : ResponseData
    {
        public AcceptClanRequestResult() { }

        [JsonProperty("clan")]
        public ClanData Clan { get; private set; }
    }
}
