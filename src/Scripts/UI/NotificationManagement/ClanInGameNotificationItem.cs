/*
 * Fills an in-game notification for a clan event. The title and body come from the notification
 * data, and the icon is a sprite set on this component. If the data carries a sound, Init plays
 * it; a missing sound is only reported, and it does not stop the rest of the setup.
 */
namespace TaltaTix.Hope.UI.NotificationManagement
{
    using TaltaTix.Hope.NotificationManagement;
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.QuestManagement;
    using TaltaTix.Hope.Sound;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UI.QuestManagement;
    using TaltaTix.Localization;
    using TaltaTix.Sound;
    using TaltaTix.UI;
    using TaltaTix.UserAuthentication;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;

    using UnityEngine;
    using UnityEngine.UI;

    public class ClanInGameNotificationItem : BaseInGameNotificationItem
    {
        [SerializeField] [NotNull] private Sprite iconImage = default;
        [SerializeField] [NotNull] private Text infoText = default;

        private ClanInGameNotificationData data;

        public void Init(ClanInGameNotificationData data)
        {
            this.data = data;

            SetTitleText(data.NotificationTitleMessage);
            // The icon is the sprite set on this component, not anything taken from the
            // notification data.
            SetNotificationIcon(this.iconImage);
            SetInfoText(data.NotificationBodyMessage);

            // A null sound only logs an assertion; the title, icon and text have already been set
            // by this point.
            if (data.NotificationSound != null)
            {
                Singleton<SoundManager>.Instance.Play(data.NotificationSound.Path, false, 1f);
            }
            else
            {
                Debug.LogAssertion("Clan notification sound should not be null.");
            }
        }

        private void SetInfoText(string text)
        {
            this.infoText.text = text;
        }
    }
}
