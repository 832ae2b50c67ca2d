/*
 * Reply to an accept-sparring call. Accepted is set from the JSON "accepted" field through its
 * private setter and stays false if that field is absent.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.Clans.Requests
{
    public class AcceptFriendlySparringRequestResponse : ResponseData
    {
        public AcceptFriendlySparringRequestResponse()
        {
        }

        [JsonProperty("accepted")]
        public bool Accepted { get; private set; }
    }
}
