/*
 * Builds the game-server call that creates a clan and defines the reply it expects. The
 * constructor turns every Params field into a request parameter: strings as they are, the badge
 * object as given, the rating requirement as decimal text and ClanType as its integer value. The
 * reply carries both a user object and the clan.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Clans.Requests
{
    public class ClanCreate : GameRequest
    {
        /// <summary>
        /// These are error code values for a duplicate clan name and for a cooldown. The cooldown
        /// value equals JoinClanRequestResult.CooldownErrorCode (40031).
        /// </summary>
        public const int ErrorCodeDuplicateName = 2005;
        public const int ErrorCodeCooldown = 40031;
        public override string ActionName { get { return "create_clan"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(ClanCreateResult); } }

        public ClanCreate(Params param, Action<Response> response) : base(response)
        {
            AddParameter("player_id", param.PlayerID);
            AddParameter("clan_name", param.ClanName);
            AddParameter("clan_description", param.ClanDescription);
            AddParameter("clan_badge", param.ClanBadge);
            AddParameter("clan_country", param.ClanCountry);
            AddParameter("clan_pvp_rating_required", param.ClanPvpRatingRequired.ToString());
            // Casting to int first sends the enum's number rather than its member name.
            AddParameter("clan_type", ((int)param.ClanType).ToString());
        }

        public struct Params
        {
            public string PlayerID;
            public string ClanName;
            public string ClanDescription;
            public ClanBadgeData ClanBadge;
            public string ClanCountry;
            public long ClanPvpRatingRequired;
            public ClanType ClanType;
        }
    }

    public class ClanCreateResult : ResponseData
    {
        public ClanCreateResult() { }

        [JsonProperty("user")]
        public HopeUser User { get; private set; }
        [JsonProperty("clan")]
        public ClanData Clan { get; private set; }
    }
}
