/*
 * Fills an in-game notification for a completed achievement with its icon, localized name and
 * formatted description, and plays the drop-down sound. It does not set forceToDisplay, so once
 * display starts, its lifetime is just the base countdown.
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

    public class AchievementInGameNotificationItem : BaseInGameNotificationItem
    {
        [SerializeField] [NotNull] private Text InfoText;

        private AchievementInGameNotificationData data;

        public void Init(AchievementInGameNotificationData data)
        {
            this.data = data;

            SetNotificationIcon(this.data.GameDataAchievement.GetSprite());
            SetTitleText(this.data.GameDataAchievement.LocalizationName.Get());
            // The localized description is used as a format string with the objective value as its
            // only argument, so a placeholder {0} becomes, for example, 10.
            SetInfoText(string.Format(this.data.GameDataAchievement.LocalizationDesc.Get(), this.data.GameDataAchievement.AchievementObjectiveValue));

            // The sound plays when Init runs, not when StartDisplay begins the countdown.
            Singleton<SoundManager>.Instance.Play(SoundIDs.AchievementCompletedDropDown.Path, false, 1f);
        }

        private void SetInfoText(string text)
        {
            this.InfoText.text = text;
        }
    }
}
