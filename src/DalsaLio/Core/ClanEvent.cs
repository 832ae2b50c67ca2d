/*
 * Models clan event payloads deserialized from the server: an abstract base exposing the event
 * kind, with one subclass for a declined join request carrying the clan's ID and name, and one for
 * joining a clan carrying the new member's data.
 */
using System;
using Newtonsoft.Json;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Clans
{
    /// <summary>
    /// Represents different clan responses from the server
    /// </summary>
    public abstract class ClanEvent : ResponseData
    {
        public enum Type
        {
            Joined,
            Declined
        }

        /// <summary>
        /// Lets callers branch on the event kind without type tests; each subclass returns one
        /// fixed value.
        /// </summary>
        public abstract Type EvenType { get; }
    }

    public class DeclinedClanEvent : ClanEvent
    {
        public const string ActionName = "DECLINE_JOIN_REQUEST";

        [JsonProperty("clan_id")]
        public string ClanId { get; private set; }
        [JsonProperty("clan_name")]
        public string ClanName { get; private set; }
        
        public override Type EvenType => Type.Declined;
    }

    public class JoinedClanEvent : ClanEvent
    {
        public const string ActionName = "JOINED_CLAN";

        [JsonProperty("member_data")]
        public ClanMemberData MemberData { get; private set; }

        public override Type EvenType => Type.Joined;
    }
}
