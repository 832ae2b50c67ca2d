using System;

namespace TaltaTix.Notification.Local
{
    /// <summary>
    /// A notification shown to the player at a given time while the game is in the background.
    /// </summary>
    public class LocalNotificationData
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        public DateTime FireTime { get; private set; }
        // What the notification hands back to the game when the player opens it.
        public string Data { get; private set; }

        public LocalNotificationData(string title, string message, DateTime fireTime, string data = null)
        {
            Title = title;
            Message = message;
            FireTime = fireTime;
            Data = data;
        }
    }
}
