/*
 * Displays one pooled achievement row: its name, description, progress, rewards and a status of in
 * progress, ready to claim or claimed. SetData fills every field and picks the status; the claim
 * button sends the claim to the achievements manager and shows a reward dialog on success. The
 * dialog may request a delayed fade-in, which runs as a coroutine on a global starter and is
 * stopped when the row goes back to the pool or is destroyed.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.AchievementsManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Utilities;
using TaltaTix.Pooling;
using TaltaTix.Sound;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.AchievementsManagement
{
    public class AchievementsListItem : PoolObject
    {
        /// <summary>
        /// Completed here means the reward has been claimed, not just that the objective is met.
        /// </summary>
        enum Status
        {
            Completed,
            InProgress,
            ReadyToClaim,
        }

        [SerializeField, NotNull]
        private Image achievementIcon;
        [SerializeField, NotNull]
        private Text achievementName;
        [SerializeField, NotNull]
        private Text achievementDescription;
        [SerializeField, NotNull]
        private Text achievementLevel;
        [SerializeField, NotNull]
        private Text achievementProgress;
        [SerializeField, NotNull]
        private TAProgressBar achievementProgressBar;
        [SerializeField, NotNull]
        private Text rewardsHardCurrency;
        [SerializeField, NotNull]
        private Text rewardsSoftCurrency;
        [SerializeField, NotNull]
        private GameObject statusInProgress;
        [SerializeField, NotNull]
        private GameObject statusCompleted;
        [SerializeField, NotNull]
        private HopeButton claimButton;
        [SerializeField, NotNull]
        private Animator animator;
        [SerializeField]
        private string fadeInAnimationTrigger = "FadeIn";
        [SerializeField, NotNull]
        private Image fillProgressBar;
        [SerializeField, NotNull]
        private Sprite maxFillBarSprite;

        /// <summary>
        /// Kept so Claim knows which achievement this row currently shows; a pooled row is reused,
        /// so each SetData replaces it.
        /// </summary>
        private PlayerAchievement playerAchievement;
        private Coroutine fadeInWithDelayCoroutine;

        public void SetData(PlayerAchievement playerAchievement)
        {
            this.playerAchievement = playerAchievement;

            var achievementGameData = playerAchievement.GetAchievementGameData();
            // The achievement is stored before this check, so a row without game data keeps
            // whatever text and status it showed before.
            if (achievementGameData == null) return;

            achievementName.text = achievementGameData.LocalizationName.Get();
            // The localized description is a format string whose first placeholder receives the
            // objective value.
            achievementDescription.text = string.Format(achievementGameData.LocalizationDesc.Get(), achievementGameData.AchievementObjectiveValue);

            if (playerAchievement.IsCompleted()) fillProgressBar.sprite = maxFillBarSprite;
            achievementProgressBar.Init(
                playerAchievement.AchievementProgress,
                0,
                achievementGameData.AchievementObjectiveValue
            );
            SetRewardSoftCurrency(achievementGameData.SoftCurrencyReward);
            SetRewardHardCurrency(achievementGameData.HardCurrencyReward);
            SetProgressText(playerAchievement.AchievementProgress, achievementGameData.AchievementObjectiveValue);
            SetLevel(achievementGameData.AchievementLevel);
            SetIcon(achievementGameData.GetSprite());

            // Claimed wins over progress; otherwise progress at or above the objective, e.g. 10 of
            // 10, makes the row ready to claim, and anything less keeps it in progress.
            if (playerAchievement.IsClaimed)
            {
                SetStatus(Status.Completed);
            }
            else if (playerAchievement.AchievementProgress >= achievementGameData.AchievementObjectiveValue)
            {
                SetStatus(Status.ReadyToClaim);
            }
            else
            {
                SetStatus(Status.InProgress);
            }
        }

        public override void OnReturned()
        {
            base.OnReturned();

            //if it is in the middle of fading in the object with delay, force it to stop, could happen when player keep scrolling down and people go over the current range threshold
            StopFadeInWithDelayRoutine();
        }
        
        private void SetRewardSoftCurrency(int amount)
        {
            rewardsSoftCurrency.text = amount.ToString();
        }

        private void SetRewardHardCurrency(int amount)
        {
            rewardsHardCurrency.text = amount.ToString();
        }

        private void SetProgressText(int current, int target)
        {
            // Progress is capped at the target, so 15 of 10 reads 10/10.
            achievementProgress.text = $"{ Mathf.Min(current, target) }/{target}";
        }

        private void SetStatus(Status status)
        {
            // Exactly one of the three indicators is active for any status.
            statusInProgress.SetActive(status == Status.InProgress);
            statusCompleted.SetActive(status == Status.Completed);
            claimButton.gameObject.SetActive(status == Status.ReadyToClaim);
        }

        private void SetLevel(int value)
        {
            achievementLevel.text = value.ToString();
        }

        private void SetIcon(Sprite sprite)
        {
            achievementIcon.sprite = sprite;
        }

        void Awake()
        {
            claimButton.ButtonClicked += Claim;
        }

        private void Claim()
        {
            // The overlay is hidden in the callback whether or not the claim succeeds.
            LoadingOverlay.ShowLoading();
            MonoSingleton<AchievementsManager>.Instance.ClaimAchievement(
                playerAchievement,
                (isSuccess, claimedAchievement) =>
                {
                    LoadingOverlay.LoadingFinish();
                    if (!isSuccess) return;
                    
                    var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<AchievementRewardDialog>();
                    MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
                    // The reward amounts come from the achievement passed back by the manager, not
                    // the one this row holds.
                    dialog.SetData(claimedAchievement);
                    Singleton<SoundManager>.Instance.Play(SoundIDs.QuestAndAchievementComplete.Path);
                }
            );
        }

        public void FadeInWithDelay(float delay)
        {
            // Runs on the global starter rather than on this component because the routine
            // deactivates this object, and Unity stops coroutines owned by an inactive object.
            fadeInWithDelayCoroutine = GlobalCoroutineStarter.Instance.StartCoroutine(FadeInWithDelayRoutine(delay));
        }

        private IEnumerator FadeInWithDelayRoutine(float delay)
        {
            // The row stays hidden for the delay, then is shown and its fade-in animation is
            // triggered.
            gameObject.SetActive(false);
            yield return new WaitForSeconds(delay);
            
            Debug.Assert(gameObject != null, "This achievement object should not be null.");
            Debug.Assert(animator != null, "This achievement object animator should not be null.");
            
            if (gameObject != null)
            {
                gameObject.SetActive(true);
            }

            if (animator != null)
            {
                animator.SetTrigger(fadeInAnimationTrigger);
            }

            // Cleared so a later stop request does not target a finished coroutine.
            fadeInWithDelayCoroutine = null;
        }
        
        private void StopFadeInWithDelayRoutine()
        {
            if (fadeInWithDelayCoroutine != null)
            {
                GlobalCoroutineStarter.Instance.StopCoroutine(fadeInWithDelayCoroutine);
            }
        }

        private void OnDestroy()
        {
            StopFadeInWithDelayRoutine();
        }
    }
}
