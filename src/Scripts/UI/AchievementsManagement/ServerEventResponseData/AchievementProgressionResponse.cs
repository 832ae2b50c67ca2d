// Data of the game server's achievement progression event: the player's achievements that progressed.
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.AchievementsManagement.ServerEventResponseData
{
    public class AchievementProgressionResponse : ResponseData
    {
        public static string ActionName = "ACHIEVEMENT_PROGRESSION";

        [JsonProperty("achievements")]
        public PlayerAchievement[] Achievements { get; private set; }
    }
}
