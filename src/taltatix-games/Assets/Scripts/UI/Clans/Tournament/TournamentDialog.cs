/*
 * Runs the clan tournament screen. Init wires the tab toggles, the info button and the manager's
 * tournament-info event, then starts a countdown for the current phase that Update ticks every
 * frame. Tab content is created the first time its tab is chosen, then cached, and only the chosen
 * tab is active. When the player's clan is in the current tournament and the waiting phase is
 * over, the dialog shows a loading overlay and asks for fresh info. The info callback then claims
 * rewards and chains result and reward dialogs through a queue, where closing each dialog shows
 * the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.BackgroundsManagement;
using TaltaTix.UI;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentDialog : BaseDialog
    {
        /// <summary>
        /// Inspector entry linking a tab type to its toggle and to the content prefab that is
        /// created the first time that tab is chosen.
        /// </summary>
        [System.Serializable]
        private class TournamentPanelData
        {
            public TournamentTabType TabType;
            public TournamentTab tabToggle;
            public BaseTournamentContent contentPrefab;
        }

        /// <summary>
        /// Every tab type a toggle can raise needs an entry here, because OnTabChanged finds the
        /// content prefab by type with Array.Find.
        /// </summary>
        [SerializeField] private TournamentPanelData[] tabData;
        [SerializeField] private Transform contentParent;
        [SerializeField] private Common.HopeButton infoButton;
        [SerializeField] private RemoteSprite backgroundRemoteSprite;
        [SerializeField] private BackgroundsManagement.UIBackground background;
        [SerializeField] private Image backgroundImage;

        /// <summary>
        /// Content created per tab. Entries are only added, so returning to a tab reuses the
        /// instance built on its first visit, with its state.
        /// </summary>
        private Dictionary<TournamentTabType, BaseTournamentContent> tabContents = new Dictionary<TournamentTabType, BaseTournamentContent>();
        private BaseTournamentContent currentContent;
        private Hope.Clans.Tournament.TournamentManager tournamentManager;

        /// <summary>
        /// Countdown to the end of the current phase. Update ticks it, and StartPhaseTimer replaces
        /// it each time a new phase with time left begins.
        /// </summary>
        private CountdownTimer phaseTimer;
        /// <summary>
        /// Non-null while an overlay opened by this dialog waits for a tournament-info response. It
        /// stops a second overlay from stacking and tells OnTournamentInfoChange to call
        /// LoadingFinish.
        /// </summary>
        private Common.LoadingOverlay loadingOverlay;
        /// <summary>
        /// Dialogs still waiting to be shown in the reward chain built by RewardChecking. A new
        /// queue is made on each claim that returns a reward.
        /// </summary>
        private Queue<Action> dialogQueue;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        /// <summary>
        /// The tournament definition passed to Init. Tab contents get this dialog through their own
        /// Init call, and the info and final result dialogs are built from this value.
        /// </summary>
        public TournamentDataLiveOps TournamentData { get; private set; }

        /// <summary>
        /// OnCreated reads TournamentData and tournamentManager, and both are assigned only here.
        /// </summary>
        public void Init(TournamentDataLiveOps data, TournamentTabType tabType)
        {
            TournamentData = data;

            tournamentManager = ClanSystem.Instance.PlayerClan.TournamentManager;

            // Each toggle is subscribed before its isOn is set, so any TabChanged raised by that
            // assignment is already handled. Only the requested tab is switched on; every other
            // tab is switched off.
            foreach (TournamentPanelData panelData in tabData)
            {
                panelData.tabToggle.TabChanged += OnTabChanged;
                if (panelData.TabType == tabType)
                {
                    panelData.tabToggle.isOn = true;
                    continue;
                }
                panelData.tabToggle.isOn = false;
            }

            infoButton.ButtonClicked += OnClickInfoButton;

            tournamentManager.CurrentTournamentInfoChanged += OnTournamentInfoChange;

            // prevent offline reward cheater when player tournamentID not equals current tournament id
            if (ClanSystem.Instance.PlayerClan.Data.TournamentID == tournamentManager.GetCurrentTournamentData().TournamentID)
            {
                // Zero or more time left in the waiting phase means no round has finished, so
                // reward checking is switched off. A negative value means the waiting phase is
                // over. The dialog then blocks with an overlay and requests info, and
                // OnTournamentInfoChange starts the claim when that info arrives.
                if (tournamentManager.GetCurrentTournamentData().GetPhaseTimeRemaining(Hope.Clans.Tournament.TournamentPhase.WaitingTournament) >= TimeSpan.Zero)
                {
                    tournamentManager.SetRewardCheckingFlow(false);
                }
                else // automatically check next dialog
                {
                    tournamentManager.SetRewardCheckingFlow(true);
                    loadingOverlay = Common.LoadingOverlay.ShowLoading();
                    tournamentManager.RequestCurrentTournamanetInfo();
                }
            }

            // The timer starts from the phase the tournament is in when the dialog opens.
            // OnTournamentPhaseChange moves it to each later phase.
            StartPhaseTimer(TournamentData.GetTournamentPhase());
        }

        /// <summary>
        /// Only switches the matching toggle on and returns. The other toggles are not touched
        /// here, and a type with no entry does nothing.
        /// </summary>
        public void ForceChangeTab(TournamentTabType tabType)
        {
            foreach (TournamentPanelData panelData in tabData)
            {
                if (panelData.TabType == tabType)
                {
                    panelData.tabToggle.isOn = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Handles every info refresh, whether Init or a phase change asked for it. It closes the
        /// overlay this dialog opened. Then, if the player's clan is in the current tournament, it
        /// turns reward checking on and claims rewards.
        /// </summary>
        private void OnTournamentInfoChange(Hope.Clans.Tournament.ClanTournamentInfo info)
        {
            if (loadingOverlay != null)
            {
                Common.LoadingOverlay.LoadingFinish();
                loadingOverlay = null;
            }

            // to prevent offline cheater once again
            if (ClanSystem.Instance.PlayerClan.Data.TournamentID == tournamentManager.GetCurrentTournamentData().TournamentID)
            {
                tournamentManager.SetRewardCheckingFlow(true);

                RewardChecking();
            }
        }

        /// <summary>
        /// Choosing the tab already shown returns early. A tab that is cached but hidden falls
        /// through and is shown again. Example: choosing A, then B, then A creates A and B once
        /// each; the last step hides B and shows the cached A.
        /// </summary>
        private void OnTabChanged(TournamentTabType tabSelected)
        {
            if (tabContents.ContainsKey(tabSelected))
            {
                if (tabContents[tabSelected] == currentContent)
                {
                    return;
                }
            }
            else
            {
                // The new content gets a reference to this dialog through Init and is stored under
                // its tab type, so it is never built a second time.
                BaseTournamentContent content = Instantiate(Array.Find(tabData, x => x.TabType == tabSelected).contentPrefab, contentParent);
                content.Init(this);
                tabContents.Add(tabSelected, content);
            }

            if (currentContent != null)
            {
                currentContent.gameObject.SetActive(false);
            }

            currentContent = tabContents[tabSelected];
            currentContent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Opens a new info dialog on every click, using the same tournament data.
        /// </summary>
        private void OnClickInfoButton()
        {
            TournamentInfoDialog dialog = DialogManager.Instance.Factory.Create<TournamentInfoDialog>();
            dialog.Init(TournamentData);
            DialogManager.Instance.ShowDialog(dialog);
        }

        /// <summary>
        /// Claims rewards for the current tournament and turns the response into a chain of
        /// dialogs. A failed claim returns without changing the flag or the queue. A round reward
        /// shows the round result at once and queues the round reward after it. An end reward
        /// queues the final result, the end MVP if there is one, and the end reward. Example: with
        /// both rewards the order is round result, round reward, final result, MVP, end reward.
        /// </summary>
        private void RewardChecking()
        {
            tournamentManager.ClaimTournamentReward(tournamentManager.GetCurrentTournamentData().TournamentID,
                (success, rewardResponse) =>
                {
                    if (!success)
                    {
                        return;
                    }

                    // no result, finish checking reward
                    if (rewardResponse.RoundReward == null && rewardResponse.EndReward == null)
                    {
                        tournamentManager.SetRewardCheckingFlow(false);
                        return;
                    }

                    // Each queued action shows one dialog and subscribes TryNextDialogQueue to its
                    // close event, which links the dialogs into a chain.
                    dialogQueue = new Queue<Action>();
                    // Read once here and captured by every queued action.
                    var tournamentInfo = tournamentManager.CurrentTournamentInfo;

                    // round ended dialog
                    if (rewardResponse.RoundReward != null)
                    {
                        // show round result dialog
                        TournamentRoundEndedResult roundResultDialog = DialogManager.Instance.Factory.Create<TournamentRoundEndedResult>();
                        roundResultDialog.Init(tournamentInfo);
                        DialogManager.Instance.ShowDialog(roundResultDialog);
                        // Closing this first dialog dequeues the round reward dialog, and that
                        // starts the rest of the chain.
                        roundResultDialog.DialogClosed += TryNextDialogQueue;

                        dialogQueue.Enqueue(() =>
                        {
                            // show round reward dialog, only show result in last round
                            Hope.Clans.Tournament.TournamentRoundResult lastRoundResult = tournamentInfo.PlayerClanTournamentRoundResults.Last();
                            // The MVP of the last recorded round decides the MVP flag. Last()
                            // throws when the round result list is empty.
                            var mvp = lastRoundResult.MVP;
                            bool isPlayerMVP = mvp != null && mvp.PlayerID == TaltaTix.Hope.PlayerManagement.CurrentPlayer.Profile.PlayerId;
                            TournamentReceivedRewardDialog dialog = DialogManager.Instance.Factory.Create<TournamentReceivedRewardDialog>();
                            dialog.InitRoundEnded(isPlayerMVP, rewardResponse.RoundReward);
                            DialogManager.Instance.ShowDialog(dialog);
                            dialog.DialogClosed += TryNextDialogQueue;
                        });
                    }

                    // tournament ended dialog
                    if (rewardResponse.EndReward != null)
                    {
                        dialogQueue.Enqueue(() =>
                        {
                            Debug.Assert(tournamentInfo.FinalResults != null, "Final Result should not be null");
                            TournamentFinalResultDialog dialog = DialogManager.Instance.Factory.Create<TournamentFinalResultDialog>();
                            dialog.Init(TournamentData, tournamentInfo.FinalResults);
                            DialogManager.Instance.ShowDialog(dialog);
                            dialog.DialogClosed += TryNextDialogQueue;
                        });

                        // if any, show mvp info
                        if (tournamentInfo.TournamentEndedMVP != null)
                        {
                            dialogQueue.Enqueue(() =>
                            {
                                TournamentEndedMvpResult mvpResultDialog = DialogManager.Instance.Factory.Create<TournamentEndedMvpResult>();
                                mvpResultDialog.Init(tournamentManager.GetCurrentTournamentData(), tournamentInfo.TournamentEndedMVP);
                                DialogManager.Instance.ShowDialog(mvpResultDialog);
                                mvpResultDialog.DialogClosed += TryNextDialogQueue;
                            });
                        }

                        // winAmount counts rounds whose result is Win. For example, results Win,
                        // Lose, Win, Draw give 2.
                        dialogQueue.Enqueue(() =>
                        {
                            var mvp = tournamentInfo.TournamentEndedMVP;
                            bool isPlayerMVP = mvp != null && mvp.PlayerID == TaltaTix.Hope.PlayerManagement.CurrentPlayer.Profile.PlayerId;
                            var roundResultList = tournamentInfo.PlayerClanTournamentRoundResults;
                            int winAmount = 0;
                            foreach (var result in roundResultList)
                            {
                                if (result.RoundResult == BattleWinState.Win)
                                {
                                    winAmount++;
                                }
                            }

                            TournamentReceivedRewardDialog dialog = DialogManager.Instance.Factory.Create<TournamentReceivedRewardDialog>();
                            dialog.InitTournamentEnded(isPlayerMVP, winAmount, rewardResponse.EndReward);
                            DialogManager.Instance.ShowDialog(dialog);
                            dialog.DialogClosed += TryNextDialogQueue;
                        });

                        // no round dialog was shown, so start the queue here
                        if (rewardResponse.RoundReward == null)
                        {
                            // With no round reward, the first queued action is the final result
                            // dialog, and its close event carries the chain on.
                            dialogQueue.Dequeue()();
                        }
                    }
                });
        }

        /// <summary>
        /// Unsubscribes from the closed dialog so it cannot advance the queue a second time. It
        /// then shows the next queued dialog, or turns reward checking off once the queue is empty.
        /// </summary>
        private void TryNextDialogQueue(BaseDialog dialog)
        {
            dialog.DialogClosed -= TryNextDialogQueue;

            if (dialogQueue.Count > 0)
            {
                var show = dialogQueue.Dequeue();
                show();
            }
            else
            {
                tournamentManager.SetRewardCheckingFlow(false);
            }
        }

        /// <summary>
        /// Exactly zero time remaining starts no timer. Any other value, including a negative one,
        /// is passed to StartCountdown unchanged.
        /// </summary>
        private void StartPhaseTimer(Hope.Clans.Tournament.TournamentPhase phase)
        {
            TimeSpan phaseDuration = TournamentData.GetPhaseTimeRemaining(phase);

            if (phaseDuration != TimeSpan.Zero)
            {
                phaseTimer = new CountdownTimer();
                phaseTimer.StartCountdown(phaseDuration);
                phaseTimer.TimerFinished += OnTournamentPhaseChange;
            }
        }

        /// <summary>
        /// Called when a phase countdown ends. It restarts the timer for the new phase unless the
        /// tournament has ended. For a clan in the current tournament, it asks for fresh info in
        /// RoundBattle, RoundProcessing or TournamentEnd, and that response arrives in
        /// OnTournamentInfoChange, which claims rewards.
        /// </summary>
        private void OnTournamentPhaseChange()
        {
            Hope.Clans.Tournament.TournamentPhase phase = TournamentData.GetTournamentPhase();

            // the current phase is TurnamentEnd but changes over so the phaseDuration is 0 => not need to start timer
            if (phase != Hope.Clans.Tournament.TournamentPhase.TournamentEnd)
            {
                StartPhaseTimer(phase);
            }

            var isInTournament = ClanSystem.Instance.PlayerClan.Data.TournamentID == tournamentManager.GetCurrentTournamentData().TournamentID;

            // request new info to get battle result and result time change to battle results
            if (isInTournament)
            {
                if (phase == Hope.Clans.Tournament.TournamentPhase.RoundBattle ||
                    phase == Hope.Clans.Tournament.TournamentPhase.RoundProcessing ||
                    phase == Hope.Clans.Tournament.TournamentPhase.TournamentEnd
                    )
                {
                    // Keeps an overlay that an earlier request left open instead of stacking a
                    // second one.
                    if (loadingOverlay == null)
                    {
                        loadingOverlay = Common.LoadingOverlay.ShowLoading();
                    }
                    tournamentManager.RequestCurrentTournamanetInfo();
                }
            }
        }

        /// <summary>
        /// phaseTimer stays null until a phase with non-zero time remaining has started.
        /// </summary>
        private void Update()
        {
            if (phaseTimer != null)
            {
                phaseTimer.UpdateTimer();
            }
        }

        /// <summary>
        /// When BannerURL is not empty, the background is resized to fill the screen after the
        /// banner sprite downloads; an empty URL leaves the background as it is. The manager's
        /// auto-open dialog setting is also turned off.
        /// </summary>
        protected override void OnCreated()
        {
            string bannerSpriteURL = TournamentData.BannerURL;
            if (!string.IsNullOrEmpty(bannerSpriteURL))
            {
                backgroundRemoteSprite.SpriteDownloaded += () =>
                {
                    background.ResizeToFillScreen(backgroundImage.sprite.texture.width, backgroundImage.sprite.texture.height);
                };
                backgroundRemoteSprite.SetSpriteURL(bannerSpriteURL);
            }

            tournamentManager.SetIsAutoOpenDialog(false);
        }

        /// <summary>
        /// Removes the info-changed handler so refreshes that arrive after closing no longer reach
        /// this dialog.
        /// </summary>
        protected override void OnClosed()
        {
            base.OnClosed();
            tournamentManager.CurrentTournamentInfoChanged -= OnTournamentInfoChange;
        }
    }
}
