/*
 * Refreshes every badge in its serialized list in order. MainMenuDialog calls it on creation, on
 * each activation and on every user data change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class UINotificationController : MonoBehaviour
    {
        [SerializeField] 
        private List<BaseUINotification>    notifications;

        public void UpdateNotifications()
        {
            foreach (var notification in notifications)
            {
                notification.UpdateNotification();                
            }
        }
    }
}
