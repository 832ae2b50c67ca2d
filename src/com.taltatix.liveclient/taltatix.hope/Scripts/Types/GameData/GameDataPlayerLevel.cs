/*
 * One row of the player-level table read from JSON, pairing a level with its required experience
 * and its HP.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
    public class GameDataPlayerLevel
    {
        [JsonProperty("player_level")]                          public int PlayerLevel { get; private set; }
        [JsonProperty("xp_required")]                           public long MinimumExperienceRequired { get; private set; }
        [JsonProperty("HP")]                                    public long HP { get; private set; }
    }
}
