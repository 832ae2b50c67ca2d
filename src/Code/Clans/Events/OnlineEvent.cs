/*
 * Presence event whose clan_member payload supplies the owner id and name once deserialization
 * completes; OfflineEvent derives from it to reuse that payload.
 */
namespace TaltaTix.Hope.Clans
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    public class OnlineEvent : ChatEvent
    {
        public OnlineEvent() { }

        [JsonProperty("clan_member")]
        public ClanMemberData ClanMemberData { get; private set; }

        public override Type EventType { get { return Type.Online; } }

        public const string ActionName = "PLAYER_ONLINE";

        /// <summary>
        /// Assumes clan_member is present; a null ClanMemberData makes this callback throw.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            OwnerID = ClanMemberData.PlayerID;
            OwnerName = ClanMemberData.PlayerName;
        }
    }
}
