/*
 * Shows one quest slot in the quest dialog: title, description, experience reward, loot box
 * button, progress bar and, while a quest is being searched for, a countdown with its own progress
 * fill. Init fills every widget from a PlayerQuest and subscribes to the dialog and progress bar
 * events, and a per-frame Update drives a CountdownTimer whose ticks redraw the searching timer.
 * For the tutorial, ForceToDisplaySearching switches the timer onto a locally held start and end
 * window, and StartSearchingTimeCountDown then counts down that window. Listeners learn of state
 * changes through the RefreshUI and QuestProgressAnimationFinished events.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.QuestManagement;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.QuestManagement
{
    public class QuestElement : MonoBehaviour
    {
        [SerializeField, NotNull] private QuestProgressBarController progressBarController;
        [SerializeField, NotNull] private MainContainerController mainContainerController;
        [SerializeField, NotNull] private QuestRerollButton rerollButton;
        [SerializeField, NotNull] private QuestMainButton mainButton;
        [SerializeField, NotNull] private QuestLootBoxInfoButton lootboxInfoButton;
        [SerializeField, NotNull] private Image lootBoxInfoIcon;
        [SerializeField, NotNull] private QuestUIConfig questUIConfig;
        [SerializeField, NotNull] private RectTransform completeProgressImageObject;
        [SerializeField, NotNull] private RectTransform incompleteProgressImageObject;
        [SerializeField, NotNull] private Image questIconImage;
        [SerializeField, NotNull] private Animator animator;
        [SerializeField, NotNull] private Image titleBackgroundImage;
        /// <summary>
        /// Flag that makes SetSearchingTimer use the override stamps below instead of the quest's
        /// own search stamps; set by ForceToDisplaySearching and cleared by Init and when the
        /// countdown finishes.
        /// </summary>
        private float timeToUpdate;
        private bool forceToOverrideQuestSearchingTime = false;

        private DateTime overrideEndSearchingTimeStamp;
        private DateTime overrideStartSearchingTimeStamp;
        /// <summary>
        /// Length in seconds of the tutorial search window, filled by SetTutorialSearchingTime and
        /// read when the override window is started.
        /// </summary>
        private int tutorialSearchingTime;


        /// <summary>
        /// Created in Awake, so Init relies on Awake having run before it handles a quest that is
        /// searching.
        /// </summary>
        private CountdownTimer countdownTimer;
        private float updateLimit = 1f;

        public int SlotID { get; private set; }
        public PlayerQuest Quest { get; private set; }
        public bool IsVisble { get; private set; }
        public bool ProgressBarAnimationEnded { get; private set; }
        public QuestDialog QuestDialog { get; private set; }

        public event System.Action RefreshUI;
        public event System.Action QuestProgressAnimationFinished;

        public void Init(QuestDialog dialog, int slotId, PlayerQuest playerQuest, bool shouldSetQuestProgess = true)
        {
            Debug.Assert(dialog != null, "QuestDialog cannot be null");
            Debug.Assert(playerQuest != null, "PlayerQuest cannot be null");
            QuestDialog = dialog;
            SlotID = slotId;
            Quest = playerQuest;

            // Removing before adding keeps a single handler when Init is called again on the same
            // element, so buttons are not re-enabled twice per transition.
            QuestDialog.FinishedAllQuestElementsTransition -= OnFinishedAllQuestElementsTransition;
            QuestDialog.FinishedAllQuestElementsTransition += OnFinishedAllQuestElementsTransition;

            if (playerQuest.IsSearching() && !playerQuest.IsQuestForFastForwardSearchingTimeTutorial())
            {
                // Remaining time is the server-side end stamp minus the current server time, so
                // the countdown follows server time rather than the device clock.
                var remainTime = Quest.SearchEndTimeStamp - TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
                SetSearchingTimer(remainTime);
                countdownTimer.StartCountdown(remainTime);
            }

            forceToOverrideQuestSearchingTime = false;
            ProgressBarAnimationEnded = false;
            SetTitleText(playerQuest.GetData().LocalizationName.Get());
            mainContainerController.SetDescriptionText(MonoSingleton<QuestManager>.Instance.DescriptionGenerator.GetDescriptionByGameData(playerQuest.GetData()));
            SetEXPText();
            SetEXPAmountText(playerQuest.GetData().XPReward);
            SetBackground();
            SetQuestIconImage();
            DisplayQuestContainer();
            DisplayRerollButton();
            SetButtonsParameters();

            progressBarController.ProgressBarSetValueFinished -= OnProgressBarSetValueFinished;
            progressBarController.ProgressBarSetValueFinished += OnProgressBarSetValueFinished;
            progressBarController.gameObject.SetActive(shouldSetQuestProgess);

            // Only active or searching quests are shown; any other state hides the whole element.
            IsVisble = playerQuest.IsActive() || playerQuest.IsSearching();
            gameObject.SetActive(IsVisble);
        }

        public void SetSpecialDisplayInQuestProgression(int oldProgress)
        {
            lootboxInfoButton.interactable = false;
            lootBoxInfoIcon.gameObject.SetActive(false);
            progressBarController.gameObject.SetActive(true);
            rerollButton.gameObject.SetActive(false);
            mainButton.gameObject.SetActive(false);
            DisplayCompleteProgressImage(false);

            progressBarController.ProgressBarSetValueFinished -= OnProgressBarSetValueFinished;
            progressBarController.ProgressBarSetValueFinished += OnProgressBarSetValueFinished;
            // The bar starts from the old share of the target, for example 3 of 10 gives 0.3,
            // before animating toward the quest's current progress.
            SetQuestProgress(Quest.GetData().QuestTypeAmount, oldProgress, (float)oldProgress / (float)Quest.GetData().QuestTypeAmount);
            SetQuestProgressWithAnimationRoutine(Quest.QuestTypeProgress);
        }

        public void PlayProgressBarProgression()
        {
            progressBarController.Init(0, Quest.GetData().QuestTypeAmount, 0, Quest.GetData().QuestTypeAmount);
            // With no progress there is nothing to animate, so the text is set to 0 of the target
            // and the finished callback is raised directly to keep listeners waiting on it moving.
            if (Quest.QuestTypeProgress != 0)
            {
                SetQuestProgressWithAnimationRoutine(Quest.QuestTypeProgress);
            }
            else
            {
                progressBarController.SetProgressText(0, Quest.GetData().QuestTypeAmount);
                OnProgressBarSetValueFinished();
            }
        }

        public override string ToString()
        {
            // The slot is printed one-based, so slot 0 appears as "Slot: 1".
            return string.Format("Slot: {0} | QuestName: {1} | StartSearchTime: {2} | EndSerachTime: {3}", SlotID + 1, Quest.GetData().LocalizationName.Get(), Quest.SearchStartTimeStamp, Quest.SearchEndTimeStamp);
        }

        public void DisplayQuestReroll(bool display)
        {
            SetBackground(display);
            mainContainerController.HideQuestElementPanel(display);
        }

        public void RaiseRefreshUI()
        {
            RefreshUI?.Invoke();
        }

        public GameObject GetProgressBarObject()
        {
            return progressBarController.gameObject;
        }

        public GameObject GetLootBoxContainer()
        {
            // The loot box container is taken to be the parent object of the info button.
            return lootboxInfoButton.transform.parent.gameObject;
        }

        public Animator GetAnimator()
        {
            return animator;
        }

        public GameObject GetMainButton()
        {
            return mainButton.gameObject;
        }

        public void DisableButtonsForTutorial(bool disable)
        {
            DisableMainButton(disable);
            lootboxInfoButton.interactable = !disable;
        }

        public void ForceToDisplaySearching()
        {
            // Must be set before SetOverrideSearchingTime so that the timer drawn there already
            // reads the override window.
            forceToOverrideQuestSearchingTime = true;
            SetTutorialSearchingTime();
            SetTitleText(Quest.GetData().LocalizationName.Get());
            SetBackground(true);
            SetQuestIconImage();
            mainContainerController.DisplayQuestContainer(false);
            mainButton.ForceToDisplayFastForward();
            SetOverrideSearchingTime(tutorialSearchingTime);
        }

        public void EnableAllButtons()
        {
            rerollButton.interactable = true;
            mainButton.interactable = true;
            lootboxInfoButton.interactable = true;
        }

        public void DisableAllButtons()
        {
            rerollButton.interactable = false;
            mainButton.interactable = false;
            lootboxInfoButton.interactable = false;
        }

        public void ResetVisibleStatus()
        {
            IsVisble = false;
        }

        private void OnFinishedAllQuestElementsTransition()
        {
            EnableAllButtons();
        }

        private void Awake()
        {
            countdownTimer = new CountdownTimer();
            countdownTimer.TimeUpdated += OnTimeUpdated;
            countdownTimer.TimerFinished += OnTimerFinished;
        }

        private void OnTimeUpdated(TimeSpan remainingTime)
        {
            SetSearchingTimer(remainingTime);
        }

        private void Update()
        {
            countdownTimer.UpdateTimer();
        }

        private void OnTimerFinished()
        {
            // Once finished, the display goes back to the quest's own stamps, the timer shows zero
            // with a full bar, and listeners are asked to refresh.
            forceToOverrideQuestSearchingTime = false;
            SetSearchingTimer(TimeSpan.Zero);

            this.RaiseRefreshUI();
        }

        private void SetTutorialSearchingTime()
        {
            // The default length is the quest's own search span; a non-empty FindingTime replaces
            // it with that many seconds, and a string that fails to parse leaves the value at
            // zero.
            tutorialSearchingTime = (int)(Quest.SearchEndTimeStamp - Quest.SearchStartTimeStamp).TotalSeconds;

            if (string.IsNullOrEmpty(Quest.GetData().FindingTime))
            {
                return;
            }

            bool parsed = Int32.TryParse(Quest.GetData().FindingTime, out tutorialSearchingTime);
            Debug.Assert(parsed, "Cannot parse the finding time");
        }

        public void StartSearchingTimeCountDown()
        {
            // Restarts the override window from the current server time, so this needs
            // tutorialSearchingTime to have been computed by ForceToDisplaySearching first, or the
            // window is zero seconds long.
            SetOverrideSearchingTime(tutorialSearchingTime);

            countdownTimer.StartCountdown(CalculateOverriedSearchingTime());
        }

        private void SetTitleBackgroundImage()
        {
            var titleBackGroundVisible = Quest.GetData().QuestLevel == QuestLevel.Amazing || Quest.GetData().QuestLevel == QuestLevel.Majestic;
            titleBackgroundImage.gameObject.SetActive(titleBackGroundVisible);

            if (!titleBackGroundVisible)
            {
                return;
            }

            titleBackgroundImage.sprite = questUIConfig.GetBackground(Quest.GetData().QuestLevel);
        }

        private void SetOverrideSearchingTime(float seconds)
        {
            // The window starts at the current server time and ends the given number of seconds
            // later, e.g. 30 seconds gives an end stamp 30 seconds past now.
            this.overrideStartSearchingTimeStamp = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
            this.overrideEndSearchingTimeStamp = this.overrideStartSearchingTimeStamp.AddSeconds(seconds);

            SetSearchingTimer(TimeSpan.FromSeconds(seconds));
        }

        private TimeSpan CalculateOverriedSearchingTime()
        {
            return this.overrideEndSearchingTimeStamp - this.overrideStartSearchingTimeStamp;
        }

        private void DisableMainButton(bool disable)
        {
            var normalColor = mainButton.colors.normalColor;
            var disableColor = mainButton.colors.disabledColor;

            var colors = mainButton.colors;
            // When disabling, the disabled tint takes the normal color, so the button keeps its
            // normal look while no longer reacting to clicks.
            colors.disabledColor = disable ? normalColor : disableColor;

            mainButton.colors = colors;
            mainButton.interactable = !disable;
        }

        private void OnDestroy()
        {
            // Unsubscribing on destroy stops the progress bar and the dialog from calling handlers
            // on a destroyed element.
            if (progressBarController != null)
            {
                progressBarController.ProgressBarSetValueFinished -= OnProgressBarSetValueFinished;
            }

            if (QuestDialog != null)
            {
                QuestDialog.FinishedAllQuestElementsTransition -= OnFinishedAllQuestElementsTransition;
            }

            countdownTimer = null;
        }

        private void OnProgressBarSetValueFinished()
        {
            ProgressBarAnimationEnded = true;
            QuestProgressAnimationFinished?.Invoke();
        }

        private void DisplayCompleteProgressImage(bool display)
        {
            completeProgressImageObject.gameObject.SetActive(display);
            incompleteProgressImageObject.gameObject.SetActive(!display);
        }

        private void DisplayRerollButton()
        {
            // The reroll button is hidden for event quests and for quests being searched;
            // otherwise the cannot-reroll sprite shows when the quest is not rerollable or the
            // player's profile cannot reroll.
            rerollButton.HideRerollButton(Quest.IsEventQuest || Quest.IsSearching());
            rerollButton.DisplayCannotRereollButtonSprite(!Quest.IsRerollable() || !CurrentPlayer.Profile.CanRerollQuest());
        }

        private void SetButtonsParameters()
        {
            rerollButton.SetQuestElement(this);

            // Looks up the loot box game data by the quest's LootBoxID and uses its item sprite
            // for the info button.
            var lootBoxSprite = Singleton<global::TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataLootBoxByID(Quest.GetData().LootBoxID).GetItemSprite();
            Debug.Assert(lootBoxSprite != null, "Cannot find LootBoxSprite for LootBoxID: " + Quest.GetData().LootBoxID);
            lootboxInfoButton.SetLootBoxInfo(Quest.GetData().LootBoxID, lootBoxSprite);
            mainButton.Init(QuestDialog, this);
        }

        private void SetBackground(bool useEmptyBackground = false)
        {
        }

        private void SetQuestIconImage()
        {
            // The icon is hidden while searching, and also on the fast-forward tutorial quest at
            // the Quest2Start checkpoint, which is shown as searching.
            questIconImage.gameObject.SetActive(!Quest.IsSearching() && !(Quest.IsQuestForFastForwardSearchingTimeTutorial() && MonoSingleton<TutorialManager>.Instance.Checkpoint == TutorialCheckpoint.Quest2Start));
            questIconImage.sprite = questUIConfig.GetQuestIcon(Quest.GetData().QuestIcon, Quest.GetData().QuestLevel);
        }

        private void SetTitleText(string text)
        {
            // && binds tighter than ||, so this reads as searching, or the fast-forward tutorial
            // quest at the Quest2Start checkpoint; in either case the waiting text replaces the
            // title.
            bool searching = Quest.IsSearching() || Quest.IsQuestForFastForwardSearchingTimeTutorial() && MonoSingleton<TutorialManager>.Instance.Checkpoint == TutorialCheckpoint.Quest2Start;
            mainContainerController.DisplayTitleText(!searching);
            if (searching)
            {
                mainContainerController.SetWaitingText("quest/quest-element/searching-title".Get());
            }
            else
            {
                mainContainerController.SetTitleText(text);
            }
        }

        private void SetEXPAmountText(int xp)
        {
            mainContainerController.SetEXPAmountText(xp);
        }

        private void SetEXPText()
        {
            mainContainerController.SetEXPText("common/misc/exp".Get());
        }

        private void DisplayQuestContainer()
        {
            // The quest body shows only for an active quest that is not also searching.
            mainContainerController.DisplayQuestContainer(Quest.IsActive() && !Quest.IsSearching());
        }

        private void SetSearchingTimer(TimeSpan remainingTime)
        {
            // Normal value
            DateTime startTime = Quest.SearchStartTimeStamp;
            TimeSpan totalTime = Quest.SearchEndTimeStamp - Quest.SearchStartTimeStamp;

            // Force to override QuestSearchingTime
            if (forceToOverrideQuestSearchingTime)
            {
                // In override mode both the start and the total length come from the local window,
                // so the progress fill tracks the tutorial duration.
                startTime = this.overrideStartSearchingTimeStamp;
                totalTime = this.overrideEndSearchingTimeStamp - this.overrideStartSearchingTimeStamp;
            }

            // Zero remaining time always yields a full bar; otherwise progress is elapsed over
            // total, e.g. 120 seconds into a 600 second search gives 0.2.
            double progress = remainingTime == TimeSpan.Zero ?
                            1 :
                            ((TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime) - startTime).TotalSeconds / totalTime.TotalSeconds);
            mainContainerController.SetSearchingTimeText(remainingTime, forceToOverrideQuestSearchingTime);
            mainContainerController.SetSearchingTimeProgress((float)progress);
        }

        private void SetQuestProgress(int targetProgress, int currentProgress, float normalizeProgress)
        {
            progressBarController.Init(normalizeProgress, targetProgress, 0f, 1f);
            // The displayed count is capped at the target, so 7 done of 5 shows as 5 of 5.
            progressBarController.SetProgressText(currentProgress <= targetProgress ? currentProgress : targetProgress, targetProgress);
        }

        private void SetQuestProgressWithAnimationRoutine(float targetValue)
        {
            // The controller must already have been initialised by SetQuestProgress or
            // PlayProgressBarProgression before an animation is requested.
            Debug.Assert(progressBarController.IsInitialized, "ProgressBarcontroller have to be inited");
            progressBarController.SetProgressBarWithAniamtion(targetValue);
        }
    }
}
