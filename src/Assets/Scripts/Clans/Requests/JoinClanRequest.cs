/*
 * Sends a player's request to join a clan and interprets the server's answer. The reply carries a
 * status string and a "clan_member" object. GetResultStatus maps "JOINED" to Joined and "SENT" to
 * Sent; anything else, including null or the "ERROR" text, maps to Error.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Clans.Requests
{
    public class JoinClanRequest : GameRequest
    {
        public override string ActionName { get { return "clan_join_request"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(JoinClanRequestResult); } }

        public JoinClanRequest(Params param, Action<Response> response) : base(response)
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

    public class JoinClanRequestResult : ResponseData
    {
        public enum ResultStatus
        {
            Joined,
            Sent,
            Error
        }

        public JoinClanRequestResult() { }

        [JsonProperty("status")]
        public string Status { get; private set; }

        [JsonProperty("clan_member")]
        public ClanMemberData ClanMember { get; private set; }

        /// <summary>
        /// Example: "SENT" returns Sent, but "sent" returns Error because the comparison is
        /// case-sensitive.
        /// </summary>
        public ResultStatus GetResultStatus()
        {
            if (Status == resultStatusJoined)
            {
                return ResultStatus.Joined;
            }

            if (Status == resultStatusRequestSent)
            {
                return ResultStatus.Sent;
            }

            return ResultStatus.Error;
        }

        /// <summary>
        /// These are error codes for a join refused by cooldown or for a rating that is too low.
        /// The cooldown value equals ClanCreate.ErrorCodeCooldown.
        /// </summary>
        public const int CooldownErrorCode = 40031;
        public const int NotEnoughRatingErrorCode = 4031;

        private const string resultStatusJoined = "JOINED";
        private const string resultStatusRequestSent = "SENT";
        private const string resultStatusError = "ERROR";
    }
}
