/*
 * Reply to a cancel-sparring call. Cancelled is filled from the JSON "cancelled" flag and stays
 * false if the field is absent.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.Clans.Requests
{
    public class CancelFriendlySparringRequestResponse : ResponseData
    {
        public CancelFriendlySparringRequestResponse()
        {
        }

        [JsonProperty("cancelled")]
        public bool Cancelled { get; private set; }
    }
}
