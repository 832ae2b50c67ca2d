/*
 * Defines in-game notification priorities, with High first at zero, and the categories of
 * notifications.
 */
namespace TaltaTix.Hope.NotificationManagement
{
    public enum InGameNotificationPriority
    {
        High,
        Medium,
        Low
    }

    public enum InGameNotificationType
    {
        Clan,
        Quest,
        Achievement,
        Tournament
    }
}
