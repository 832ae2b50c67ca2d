/*
 * Holds a clan member rank and a float value associated with it, read from JSON.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
    public class ClanStrengthData
    {
        [JsonProperty("member_rank")]
        public int MemberRank { get; private set; }
        [JsonProperty("value")]
        public float Value { get; private set; }
    }
}
