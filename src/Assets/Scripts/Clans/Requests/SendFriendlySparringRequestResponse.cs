/*
 * Reply to a send-sparring call, holding a status string and a remaining-time value read from
 * JSON. RequestRemainingTime stays 0 if its field is absent.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.Clans.Requests
{
    public class SendFriendlySparringRequestResponse : ResponseData
    {
        public SendFriendlySparringRequestResponse()
        {
        }

        [JsonProperty("request_status")]
        public string RequestStatus { get; private set; }

        [JsonProperty("request_remaining_time")]
        public int RequestRemainingTime { get; private set; }
    }
}
