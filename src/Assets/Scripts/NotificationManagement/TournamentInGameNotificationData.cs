/*
 * Notification data for tournament messages, with Medium priority. Unlike the quest, clan and
 * achievement data, it sets ScheduleTime in its constructor, so it can be passed to
 * ScheduleNotification and released at that time.
 */
using System;

namespace TaltaTix.Hope.NotificationManagement
{
    public class TournamentInGameNotificationData : BaseInGameNotificationData
    {
        public TournamentInGameNotificationData(string titleMessage, string bodyMessage, DateTime schedule)
        {
            NotificationTitleMessage = titleMessage;
            NotificationBodyMessage = bodyMessage;
            ScheduleTime = schedule;
        }

        public override InGameNotificationType Type { get { return InGameNotificationType.Tournament; } }

        public override InGameNotificationPriority Priority { get { return InGameNotificationPriority.Medium; } }

        public string NotificationTitleMessage { get; private set; }

        public string NotificationBodyMessage { get; private set; }
    }
}
