/*
 * The common shape of in-game notifications: subclasses override Type and Priority, and only
 * subclasses can set ScheduleTime.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.NotificationManagement
{
    public class BaseInGameNotificationData
    {
        public virtual InGameNotificationType Type { get; private set; }

        public virtual InGameNotificationPriority Priority { get; private set; }

        public DateTime ScheduleTime { get; protected set; }
    }
}
