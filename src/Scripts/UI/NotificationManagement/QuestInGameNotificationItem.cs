/*
 * Fills an in-game notification that animates a quest's progress bar from its value before the
 * update to its value after. Init forces the item to stay displayed, so the base countdown cannot
 * hide it in the middle of the animation. When the animation finishes, the status icon switches to
 * complete with a sound if the quest is done, and the force is lifted. The progress text follows
 * every value change of the bar.
 */
namespace TaltaTix.Hope.UI.NotificationManagement
{
    using TaltaTix.Hope.NotificationManagement;
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.QuestManagement;
    using TaltaTix.Hope.Sound;
    using TaltaTix.Hope.UI.QuestManagement;
    using TaltaTix.Localization;
    using TaltaTix.Sound;
    using TaltaTix.UI;
    using TaltaTix.UserAuthentication;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;

    using UnityEngine;
    using UnityEngine.UI;

    public class QuestInGameNotificationItem : BaseInGameNotificationItem
    {
        [SerializeField] private float progressBarAnimationTime = default;
        [SerializeField] [NotNull] private Text infoText = default;
        [SerializeField] [NotNull] private Text progressAmountText = default;
        [SerializeField] [NotNull] private TAProgressBar progressBar = default;
        [SerializeField] [NotNull] private Image questProgressIconImage = default;
        [SerializeField] [NotNull] private QuestUIConfig questUIConfig = default;
        [SerializeField] [NotNull] private Text progressIconText = default;

        public QuestInGameNotificationData Data { get; private set; }

        public void Init(QuestInGameNotificationData data)
        {
            this.Data = data;

            // Passing true shows the in-progress icon even if the quest is already completed, so
            // the complete icon appears only after the animation.
            SetQuestProgressIcon(true);
            SetTitleText(data.Quest.GetData().LocalizationName.Get());
            SetInfoText();
            SetNotificationIcon(this.questUIConfig.GetQuestIcon(this.Data.Quest.GetData().QuestIcon, this.Data.Quest.GetData().QuestLevel));
            SetProgressBar();

            // Keeps IsAlive true until AnimationSetValueFinished clears the flag.
            this.forceToDisplay = true;
        }

        private void SetProgressAmountText(float progress)
        {
            // The animated float is truncated for display, so 2.7 out of 5 shows "2/5".
            this.progressAmountText.text = $"{(int)progress}/{this.Data.Quest.GetData().QuestTypeAmount}";
        }

        private void SetQuestProgressIcon(bool init = false)
        {
            // The completion sound is played only on this non-init path, after the bar animation
            // has finished.
            if (this.Data.Quest.IsCompleted() && !init)
            {
                this.questProgressIconImage.sprite = this.questUIConfig.GetQuestCompleteIcon();
                this.progressIconText.text = "common/misc/complete".Get();

                Singleton<SoundManager>.Instance.Play(SoundIDs.QuestCompletedDropDown.Path, false, 1f);
            }
            else
            {
                this.questProgressIconImage.sprite = this.questUIConfig.GetInProgressIcon();
                this.progressIconText.text = "common/misc/in-progress".Get();
            }
        }

        private void SetInfoText()
        {
            this.infoText.text = MonoSingleton<QuestManager>.Instance.DescriptionGenerator.GetDescriptionByGameData(this.Data.Quest.GetData());
        }

        private void SetProgressBar()
        {
            // The bar starts at the pre-update progress, on a range from 0 to the quest's required
            // amount.
            this.progressBar.Init(this.Data.QuestProgressBeforeUpdate, 0, this.Data.Quest.GetData().QuestTypeAmount);
            this.progressBar.SetValueWithAnimation(this.Data.QuestProgressBeforeUpdate, this.Data.QuestProgressAfterUpdate, this.progressBarAnimationTime, 0.0f);
            // Updates the amount text on every value change during the animation.
            this.progressBar.onValueChanged.AddListener(SetProgressAmountText);
            // When the animation ends, the icon is set and the force is lifted. If the base
            // lifetime has already run out, the item expires on the next frame.
            this.progressBar.AnimationSetValueFinished += () =>
            {
                SetQuestProgressIcon();
                this.forceToDisplay = false;
            };
        }
    }
}
