/*
 * Abstract base for main menu badges. Subclasses supply GetNotificationCount. UpdateNotification
 * turns that count into the badge: a positive count sets the optional number text and shows the
 * icon's GameObject, while zero or less hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.MainMenu
{
    public abstract class BaseUINotification : MonoBehaviour
    {
        [SerializeField] 
        protected Image icon;
        
        [SerializeField] 
        protected Text numText;
        
        /// <summary>
        /// Text shown in place of the number once the count reaches maxCount.
        /// </summary>
        [SerializeField]
        protected string maxCountDisplayText;
        
        [SerializeField]
        protected int maxCount;
        
        public abstract int GetNotificationCount();
        
        public virtual void UpdateNotification()
        {
            int count = GetNotificationCount();
            if (count > 0)
            {
                if (numText != null)
                {
                    numText.text = GetNumberText(count);
                }

                SetActiveNotification(true);
            }
            else
            {
                SetActiveNotification(false);
            }
        }
        
        /// <summary>
        /// The cap is inclusive. With maxCount 99, a count of 99 or 150 shows maxCountDisplayText
        /// and 98 shows "98". If maxCount is left at 0, every positive count shows the display
        /// text.
        /// </summary>
        private string GetNumberText(int count)
        {
            if (count >= maxCount)
            {
                return maxCountDisplayText;
            }
            return count.ToString();
        }

        /// <summary>
        /// Toggles the icon's GameObject, and with it any children under it.
        /// </summary>
        protected void SetActiveNotification(bool status)
        {
            icon.gameObject.SetActive(status);
        }
    }
}
