/*
 * Fills an in-game notification for a tournament with a title and body text from the notification
 * data. It sets no icon and plays no sound, so the prefab's icon image keeps whatever it already
 * shows.
 */
namespace TaltaTix.Hope.UI.NotificationManagement
{
    using TaltaTix.Hope.NotificationManagement;
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.QuestManagement;
    using TaltaTix.Hope.Sound;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UI.QuestManagement;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.Localization;
    using TaltaTix.Sound;
    using TaltaTix.UI;
    using TaltaTix.UserAuthentication;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;

    using UnityEngine;
    using UnityEngine.UI;

    public class TournamentInGameNotificationItem : BaseInGameNotificationItem
    {
        [SerializeField] [NotNull] private Text infoText = default;

        private TournamentInGameNotificationData data;

        public void Init(TournamentInGameNotificationData data)
        {
            this.data = data;

            // SetTitleText asserts that the title is not empty; the body text is assigned without
            // any check.
            SetTitleText(data.NotificationTitleMessage);
            SetInfoText(data.NotificationBodyMessage);
        }

        private void SetInfoText(string text)
        {
            this.infoText.text = text;
        }
    }
}
