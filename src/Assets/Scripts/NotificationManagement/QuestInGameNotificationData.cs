/*
 * Notification data for quest progress, fixed to the Quest type with High priority. It keeps the
 * quest together with its progress values from before and after the update, so both ends of the
 * change are available to whatever displays it. ScheduleTime is not set here.
 */
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.NotificationManagement
{
    public class QuestInGameNotificationData : BaseInGameNotificationData
    {
        public QuestInGameNotificationData(PlayerQuest quest, int progressBeforeUpdate, int progressAfterUpdate)
        {
            this.Quest = quest;
            this.QuestProgressBeforeUpdate = progressBeforeUpdate;
            this.QuestProgressAfterUpdate = progressAfterUpdate;
        }

        public override InGameNotificationType Type { get { return InGameNotificationType.Quest; } }

        public override InGameNotificationPriority Priority { get { return InGameNotificationPriority.High; } }

        public PlayerQuest Quest { get; private set; }

        public int QuestProgressBeforeUpdate { get; private set; }

        public int QuestProgressAfterUpdate { get; private set; }
    }
}
