/*
 * Four game-server clan searches that all read the same SearchClanResult reply. They differ only
 * in the filters sent: AnyCountry sends rating, type and name; AnyType sends rating, country and
 * name; ByCountry sends rating, type, country and name; ByName sends only the name. Each also
 * sends the player id, and ClanType always goes out as its integer value.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Clans.Requests
{
    public class SearchClanAnyCountry : GameRequest
    {
        public override string ActionName { get { return "search_clan_any_country"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(SearchClanResult); } }

        public SearchClanAnyCountry(Params param, Action<Response> response) : base(response)
        {
            AddParameter("player_id", param.PlayerID);
            // The long is sent as decimal text, so 1500 becomes "1500".
            AddParameter("pvp_rating_required", param.PvpRatingRequired.ToString());
            // Casting first sends the enum's number rather than its name.
            AddParameter("clan_type", ((int)param.ClanType).ToString());
            AddParameter("name", param.Name);
        }

        public struct Params
        {
            /// <summary>
            /// Fields map one-to-one to parameters, so a default struct sends a null id, rating "0"
            /// and type "0".
            /// </summary>
            public string PlayerID;
            public long PvpRatingRequired;
            public ClanType ClanType;
            public string Name;
        }
    }

    public class SearchClanAnyType : GameRequest
    {
        public override string ActionName { get { return "search_clan_any_type"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(SearchClanResult); } }

        /// <summary>
        /// No clan_type parameter is sent by this variant.
        /// </summary>
        public SearchClanAnyType(Params param, Action <Response> response) : base(response)
        {
            AddParameter("player_id", param.PlayerID);
            AddParameter("pvp_rating_required", param.PvpRatingRequired.ToString());
            AddParameter("country", param.CountryCode);
            AddParameter("name", param.Name);
        }

        public struct Params
        {
            public string PlayerID;
            public long PvpRatingRequired;
            public string CountryCode;
            public string Name;
        }
    }

    public class SearchClanByCountry : GameRequest
    {
        public override string ActionName { get { return "search_clan_by_country"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(SearchClanResult); } }

        /// <summary>
        /// This is the only variant that sends both clan_type and country.
        /// </summary>
        public SearchClanByCountry(Params param, Action<Response> response) : base(response)
        {
            AddParameter("player_id", param.PlayerID);
            AddParameter("pvp_rating_required", param.PvpRatingRequired.ToString());
            AddParameter("clan_type", ((int)param.ClanType).ToString());
            AddParameter("country", param.CountryCode);
            AddParameter("name", param.Name);
        }

        public struct Params
        {
            public string PlayerID;
            public long PvpRatingRequired;
            public ClanType ClanType;
            public string CountryCode;
            public string Name;
        }
    }

    public class SearchClanByName : GameRequest
    {
        public override string ActionName { get { return "search_clan_by_name"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(SearchClanResult); } }

        /// <summary>
        /// Sends no rating, type or country, only the player id and the name.
        /// </summary>
        public SearchClanByName(Params param, Action<Response> response) : base(response)
        {
            AddParameter("player_id", param.PlayerID);
            AddParameter("name", param.Name);
        }

        public struct Params
        {
            public string PlayerID;
            public string Name;
        }
    }

    public class SearchClanResult : ResponseData
    {
        public SearchClanResult() { }

        /// <summary>
        /// Filled from "clan_search": null if the key is missing, and an empty array if the server
        /// sends [].
        /// </summary>
        [JsonProperty("clan_search")]
        public ClanSearchResultData[] ClanSearch { get; private set; }
    }
}
