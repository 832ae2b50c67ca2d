/*
 * Holds one friend entry as read from JSON: a display name, player and Facebook IDs, a level, and
 * current and previous PvP ratings, each mapped from the snake_case key named in its attribute.
 */
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using Newtonsoft.Json;

namespace TaltaTix.Hope.SocialManagement
{
    public class SocialFriendData
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("player_id")]
        public string PlayerId { get; set; }

        [JsonProperty("facebook_id")]
        public string FacebookId { get; set; }

        [JsonProperty("level")]
        public int Level { get; set; }

        [JsonProperty("pvp_rating")]
        public int PvpRatingCurrent { get; set; }

        [JsonProperty("previous_rating")]
        public int PvpRatingPrevious { get; set; }
    }
}
