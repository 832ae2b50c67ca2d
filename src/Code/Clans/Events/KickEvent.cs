/*
 * Event recording one member removing another; the kicker becomes OwnerID, while KickedPlayerID is
 * what ChatHistory matches against earlier join requests.
 */
namespace TaltaTix.Hope.Clans
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    public class KickEvent : ChatEvent
    {
        public KickEvent() { }

        [JsonProperty("kicker_player_id")]
        public string KickerPlayerID { get; private set; }

        [JsonProperty("kicked_player_id")]
        public string KickedPlayerID { get; private set; }

        [JsonProperty("kicker_name")]
        public string KickerName { get; private set; }

        [JsonProperty("kicked_name")]
        public string KickedName { get; private set; }

        public override Type EventType { get { return Type.Kicked; } }

        public const string ActionName = "KICK_CLAN_MEMBER";

        /// <summary>
        /// Only the id is replaced by the kicker's; OwnerName stays whatever owner_name supplied.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            OwnerID = KickerPlayerID;
        }
    }
}
