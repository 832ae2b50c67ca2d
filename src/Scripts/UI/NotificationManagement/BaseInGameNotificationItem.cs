/*
 * Base for in-game notifications that stay on screen for a configured time. StartDisplay sets the
 * countdown from the game config, and Update subtracts each frame's time. When the notification is
 * no longer alive, Update hides the object and raises DisplayExpired once. A subclass can set
 * forceToDisplay to keep it alive past the countdown.
 */
namespace TaltaTix.Hope.UI.NotificationManagement
{
    using System;
    using TaltaTix.Dialog;
    using TaltaTix.Localization;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;
    using TaltaTix.UserAuthentication;
    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.Hope.UserAuthentication;

    public class BaseInGameNotificationItem : MonoBehaviour
    {
        public event Action<BaseInGameNotificationItem> DisplayExpired;

        [SerializeField] [NotNull] private Text titleText = default;
        [SerializeField] [NotNull] private Image notificationIcon = default;

        protected bool forceToDisplay = false;

        private bool shouldDisplay = false;
        private float remainingTime = 0;

        public bool IsAlive
        {
            // While forced, the notification stays alive even after remainingTime has dropped
            // below zero.
            get { return forceToDisplay || this.remainingTime > 0; }
        }

        public void StartDisplay()
        {
            this.shouldDisplay = true;
            this.remainingTime = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.DefaultNotificationLifeTime;
        }

        protected void SetTitleText(string text)
        {
            Debug.Assert(!string.IsNullOrEmpty(text), "Title cannot be null or empty");
            titleText.text = text;
        }

        protected void Hide(bool hide)
        {
            this.gameObject.SetActive(!hide);
        }

        protected void SetNotificationIcon(Sprite icon)
        {
            Debug.Assert(icon != null, "Sprite cannot be null");
            notificationIcon.sprite = icon;
        }

        private void Update()
        {
            // Until StartDisplay runs, the countdown does not advance.
            if (!this.shouldDisplay) return;

            // A forced item keeps counting down. Once the force is lifted after the lifetime has
            // passed, the item expires on the very next frame.
            remainingTime -= Time.deltaTime;

            if (!IsAlive)
            {
                // Clearing the flag stops further updates, so DisplayExpired fires only once per
                // StartDisplay.
                this.shouldDisplay = false;
                Hide(true);
                DisplayExpired?.Invoke(this);
            }
        }
    }
}
