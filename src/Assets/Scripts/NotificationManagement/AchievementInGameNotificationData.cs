/*
 * Notification data for an achievement, fixed to the Achievement type and Medium priority.
 * ScheduleTime is never set, so it keeps its default DateTime.MinValue; the value is meant for
 * immediate enqueueing rather than scheduling.
 */
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.NotificationManagement
{
    public class AchievementInGameNotificationData : BaseInGameNotificationData
    {
        public AchievementInGameNotificationData(GameDataAchievement gameDataAchievement)
        {
            this.GameDataAchievement = gameDataAchievement;
        }

        public override InGameNotificationType Type { get { return InGameNotificationType.Achievement; } }

        public override InGameNotificationPriority Priority { get { return InGameNotificationPriority.Medium; } }

        public GameDataAchievement GameDataAchievement { get; private set; }
    }
}
