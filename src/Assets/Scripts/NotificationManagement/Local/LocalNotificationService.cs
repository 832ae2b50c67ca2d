using System;
using System.Collections.Generic;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Notification.Local
{
    /// <summary>
    /// Keeps the scheduled local notifications and shows each one when its time comes
    /// (on a headless host: a log line when scheduled and when shown). Raises ApplicationPaused when the game goes to the background.
    /// </summary>
    public class LocalNotificationService : MonoSingleton<LocalNotificationService>
    {
        public event Action ApplicationPaused;

        private readonly List<LocalNotificationData> scheduled = new List<LocalNotificationData>();

        public void ScheduleByData(LocalNotificationData data)
        {
            Debug.LogFormat("Local notification scheduled for {0:yyyy-MM-dd HH:mm:ss}: {1} - {2}", data.FireTime, data.Title, data.Message);
            scheduled.Add(data);
        }

        public void ScheduleAtTime(DateTime fireTime, string title, string message)
        {
            ScheduleByData(new LocalNotificationData(title, message, fireTime));
        }

        public void CancelLocalNotification(LocalNotificationData data)
        {
            scheduled.Remove(data);
        }

        private void Update()
        {
            for (int i = scheduled.Count - 1; i >= 0; i--)
            {
                var data = scheduled[i];
                if (data.FireTime <= DateTime.Now)
                {
                    scheduled.RemoveAt(i);
                    Debug.LogFormat("Local notification: {0} - {1}", data.Title, data.Message);
                }
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused && ApplicationPaused != null)
            {
                ApplicationPaused();
            }
        }
    }
}
