// Result of claiming an achievement's reward: the player's user record with the rewarded currencies.
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.AchievementsManagement.Requests
{
    public class ClaimAchievementResult : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }
    }
}
