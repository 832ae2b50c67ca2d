using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.RemoteNotification
{
    /// <summary>
    /// Registers the device for push notifications. A headless host has no push service, so there is
    /// no device token to register.
    /// </summary>
    public class RemoteNotificationService : Singleton<RemoteNotificationService>
    {
        public void Init()
        {
            Debug.Log("Remote notifications: no push service on this host");
        }
    }
}
