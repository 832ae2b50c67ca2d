/*
 * Builds the game-server call that changes an existing clan's settings and parses the clan from
 * the reply. The parameters match ClanCreate except that clan_id takes the place of clan_name, so
 * the name is never sent.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Clans.Requests
{
    public class ClanEdit : GameRequest
    {
        public override string ActionName { get { return "edit_clan"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(ClanEditResult); } }

        /// <summary>
        /// Every Params field is added, with no check here for null or empty values.
        /// </summary>
        public ClanEdit(Params param, Action<Response> response) : base(response)
        {
            AddParameter("player_id", param.PlayerID);
            AddParameter("clan_id", param.ClanID);
            AddParameter("clan_description", param.ClanDescription);
            AddParameter("clan_badge", param.ClanBadge);
            AddParameter("clan_country", param.ClanCountry);
            // The long rating is sent as decimal text and ClanType as its integer value, the same
            // as in ClanCreate.
            AddParameter("clan_pvp_rating_required", param.ClanPvpRatingRequired.ToString());
            AddParameter("clan_type", ((int)param.ClanType).ToString());
        }

        public struct Params
        {
            public string PlayerID;
            public string ClanID;
            public string ClanDescription;
            public ClanBadgeData ClanBadge;
            public string ClanCountry;
            public long ClanPvpRatingRequired;
            public ClanType ClanType;
        }
    }

    public class ClanEditResult : ResponseData
    {
        public ClanEditResult()
        {
        }

        [JsonProperty("clan")]
        public ClanData Clan { get; private set; }
    }
}
