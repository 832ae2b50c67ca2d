/*
 * Wraps one player's achievement record from JSON and links it to its static definition in the
 * loaded game data, so progress can be compared with the objective value.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerAchievement
    {
        /// <summary>
        /// Cache filled by the first successful lookup in GetAchievementGameData; a failed lookup
        /// leaves it null, so the next call searches again.
        /// </summary>
        private GameDataAchievement gameDataAchievement = null;

        [JsonProperty("player_id")]
        public string PlayerID { get; private set; }

        [JsonProperty("achievement_id")]
        public string AchievementId { get; private set; }

        [JsonProperty("achievement_progress")]
        public int AchievementProgress { get; private set; }

        [JsonProperty("is_claimed")]
        public bool IsClaimed { get; private set; }

        [JsonProperty("created_at")]
        public string CreatedAt { get; private set; }

        public void SetAchievementProgress(int value)
        {
            AchievementProgress = value;
        }

        public void SetClaimed(bool value)
        {
            IsClaimed = value;
        }

        public GameDataAchievement GetAchievementGameData()
        {
            if (gameDataAchievement != null) 
                return gameDataAchievement;

            // Searches every achievement linearly by AchievementId; the first match wins and is
            // cached for later calls.
            var allAchievements = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.Achievements;
            foreach (var item in allAchievements)
            {
                if (item.AchievementId == AchievementId)
                {
                    gameDataAchievement = item;
                    return gameDataAchievement;
                }
            }

            return null;
        }

        /// <summary>
        /// Completed once progress reaches or passes the objective; with an objective of 10,
        /// progress 10 is complete and 9 is not.
        /// </summary>
        public bool IsCompleted()
        {
            return AchievementProgress >= GetAchievementGameData().AchievementObjectiveValue;
        }

    }
}
