/*
 * Overview panel for a tournament in progress. It shows the tournament name, round counter, online
 * clan members and action buttons. Depending on the tournament phase it switches between a pending
 * countdown and the live battle scoreboard. Init sets everything up, including a
 * once-per-tournament special-rules popup, which is tracked by storing the tournament ID in
 * PlayerPrefs. Phase changes and the pending timer's end both call ShowContentWithPhase and
 * SetupBattleButton again. When the tournament ends, the overview is asked to replace this panel.
 */
using System;
using System.Text;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Inventory;
using NPC = TaltaTix.Hope.UserAuthentication.NPC;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using WebExt = TaltaTix.Backend.BackendServiceExtension;
using TaltaTix.Dialog;
using TaltaTix.UI;
using TaltaTix.Backend;

namespace TaltaTix.Hope.UI.Clans.Tournament.Overview
{
    public class TournamentOverviewStarted : BaseTournamentOverviewPanel
    {
        /// <summary>
        /// PlayerPrefs key holding the ID of the last tournament the player opened. A different
        /// stored ID means this tournament is being seen for the first time.
        /// </summary>
        private const string firstTimeAccessPlayerPrefKey = "TournamentFirstTimeAccess";
        [SerializeField]
        [NotNull]
        private Text tournamentNameText;
        [SerializeField]
        [NotNull]
        private Text tournamentRoundText;
        [SerializeField]
        [NotNull]
        private Text onlineCountText;
        [SerializeField]
        [NotNull]
        private GameObject editButtonNotiIcon;
        [SerializeField]
        [NotNull]
        private TournamentOverviewStartedPending pendingContent;
        [SerializeField]
        [NotNull]
        private TournamentOverviewStartedBattle battleContent;
        [SerializeField]
        [NotNull]
        private HopeButton onlineButton;
        [SerializeField]
        [NotNull]
        private TournamentContributionButton contributionButton;
        [SerializeField]
        [NotNull]
        private HopeButton editCharButton;
        [SerializeField]
        [NotNull]
        private TournamentBattleButton battleButton;
        [SerializeField]
        [NotNull]
        private PrefabPlaceholder npcPlaceholder;

        private NpcPanel npcPanel;
        private TournamentManager tournamentManager;
        private TournamentDataLiveOps tournamentData;
        /// <summary>
        /// True until the rules popup has been shown for the current tournament ID.
        /// </summary>
        private bool firstTimeCurrentTournament;

        public override TournamentOverview.OverviewPanelType GetPanelType()
        {
            return TournamentOverview.OverviewPanelType.Started;
        }

        public override void Init(TournamentOverview overview)
        {
            base.Init(overview);

            npcPanel = npcPlaceholder.Instantiate<NpcPanel>();
            npcPanel.SetData(NPC.Tournament.GetNPCData());

            tournamentManager = ClanSystem.Instance.PlayerClan.TournamentManager;
            tournamentData = overview.GetTournamentData();

            tournamentNameText.text = tournamentData.LocalizationName.Get();
            var onlineCount = ClanSystem.Instance.PlayerClan.GetOnlinePlayersCount();
            onlineCountText.text = string.Format("tournament/overview/online".Get(), onlineCount);
            var currentRound = tournamentData.GetCurrentRound();
            // Shows the current round over the total, for example "Rounds 2/5".
            // ShowContentWithPhase may then overwrite this text.
            tournamentRoundText.text = $"{"tournament/rounds".Get()} {currentRound}/{tournamentData.RoundAmount}";

            // An empty or different stored ID counts as first access, which also lights the
            // edit-character notification icon until that button is clicked.
            firstTimeCurrentTournament = PlayerPrefs.GetString(firstTimeAccessPlayerPrefKey) != tournamentData.TournamentID;
            editButtonNotiIcon.SetActive(firstTimeCurrentTournament);

            // Content is chosen before the battle button is set up, and the popup inside
            // ShowContentWithPhase clears the first-time flag.
            ShowContentWithPhase(tournamentData.GetTournamentPhase());
            SetupBattleButton();

            // The contribution button is active only after the tournament start date has passed on
            // server time.
            contributionButton.SetActiveStatus(tournamentData.StartDate < BackendService.Instance.ServerDateTime);

            onlineButton.ButtonClicked += OnClickOnline;
            editCharButton.ButtonClicked += OnClickEditCharacter;
            contributionButton.ButtonClicked += OnClickContribution;
        }

        private void SetupBattleButton()
        {
            // Hidden by default. The button is shown only when tournament info with a contributor
            // list exists, the current player is in that list and the phase is RoundBattle.
            battleButton.SetActive(false);

            if (ClanSystem.Instance.PlayerClan.TournamentManager.CurrentTournamentInfo == null)
            {
                return;
            }

            if (ClanSystem.Instance.PlayerClan.TournamentManager.CurrentTournamentInfo.PlayerClanContributes == null)
            {
                return;
            }

            var isClanContributed = Array.Exists(ClanSystem.Instance.PlayerClan.TournamentManager.CurrentTournamentInfo.PlayerClanContributes, x => x.PlayerID == Singleton<PlayerManager>.Instance.CurrentPlayer.Profile.PlayerId);
            if (isClanContributed == true && tournamentData.GetTournamentPhase() == TournamentPhase.RoundBattle)
            {
                battleButton.SetActive(true);
            }
        }

        private void ShowContentWithPhase(TournamentPhase phase)
        {
            // Both contents start hidden, so any phase not handled below, such as
            // WaitingRegistration, shows neither.
            battleContent.gameObject.SetActive(false);
            pendingContent.gameObject.SetActive(false);

            if (firstTimeCurrentTournament == true)
            {
                // The tournament ID is stored before the dialog opens, so the popup appears only
                // once per tournament even if the player closes it at once.
                PlayerPrefs.SetString(firstTimeAccessPlayerPrefKey, tournamentData.TournamentID);
                CommonModalDialog confirmationDialog = HopeDialogHelper.ShowConfirmation("tournament/special-rules-popup-title".Get(), "tournament/special-rules-popup-message".Get(),
                    result =>
                    {
                        // The "no" button is labelled as view-rules, so answering no switches to
                        // the Rules tab.
                        if (result == false)
                        {
                            overview.ChangeTournamentTab(TournamentTabType.Rules);
                        }
                    });
                confirmationDialog.SetYesButtonText("common/buttons/ok".Get());
                confirmationDialog.SetNoButtonText("tournament/common/view-rules".Get());
                // Reading the value back after it was just stored makes the flag false, so later
                // phase refreshes do not show the popup again.
                firstTimeCurrentTournament = PlayerPrefs.GetString(firstTimeAccessPlayerPrefKey) != tournamentData.TournamentID;
            }

            if (phase == TournamentPhase.Registration || phase == TournamentPhase.WaitingTournament)
            {
                battleContent.gameObject.SetActive(false);

                pendingContent.gameObject.SetActive(true);
                // The countdown runs to the tournament start date.
                pendingContent.Setup(overview.GetTournamentData().StartDate, OnPendingTimerFinish);
            }
            else if (phase == TournamentPhase.RoundProcessing)
            {
                pendingContent.gameObject.SetActive(true);
                battleContent.gameObject.SetActive(false);
                var phaseTimeRemaining = overview.GetTournamentData().GetPhaseTimeRemaining(TournamentPhase.RoundProcessing);
                // The end of processing is estimated as server time now plus the phase's remaining
                // time.
                var expectedTime = BackendService.Instance.ServerDateTime.Add(phaseTimeRemaining);
                pendingContent.Setup(expectedTime, OnPendingTimerFinish);

                var currentRound = tournamentData.GetCurrentRound();
                // The counter shows the round about to start. For example, after round 2 of 5 it
                // reads "3/5". After the last round, the title and counter switch to
                // final-processing text instead.
                if (currentRound < tournamentData.RoundAmount)
                {
                    tournamentRoundText.text = $"{"tournament/rounds".Get()} {tournamentData.GetCurrentRound() + 1}/{tournamentData.RoundAmount}";
                }
                else
                {
                    // This is set after pendingContent.Setup because Setup resets the title to its
                    // default.
                    pendingContent.SetTitleText("tournament/overview-pending/process-final".Get());
                    tournamentRoundText.text = string.Format("tournament/overview-pending/final-round".Get());
                }
            }
            else if (phase == TournamentPhase.RoundBattle)
            {
                tournamentRoundText.text = $"{"tournament/rounds".Get()} {tournamentData.GetCurrentRound()}/{tournamentData.RoundAmount}";
                ClanData clanData = ClanSystem.Instance.PlayerClan.Data;

                pendingContent.gameObject.SetActive(false);
                battleContent.gameObject.SetActive(true);

                battleContent.Setup(tournamentData);
            }
        }

        /// <summary>
        /// When the countdown ends, the view is refreshed for the new phase unless the tournament
        /// has ended, since that case is handled by OnTournamentPhaseChanged.
        /// </summary>
        private void OnPendingTimerFinish()
        {
            if (tournamentData.GetTournamentPhase() != TournamentPhase.TournamentEnd)
            {
                ShowContentWithPhase(tournamentData.GetTournamentPhase());
                SetupBattleButton();
            }
        }

        protected override void OnTournamentPhaseChanged(TournamentPhase currentPhase)
        {
            if (currentPhase == TournamentPhase.TournamentEnd)
            {
                // The overview swaps in the panel for the ended state.
                overview.UpdateOverviewPanel();
            }
            else
            {
                ShowContentWithPhase(tournamentData.GetTournamentPhase());
                SetupBattleButton();
                contributionButton.SetActiveStatus(tournamentData.StartDate < BackendService.Instance.ServerDateTime);
            }
        }

        private void OnClickEditCharacter()
        {
            // Opening the editor clears the first-access notification for the rest of this panel's
            // life.
            editButtonNotiIcon.SetActive(false);
            InventoryDialog inventoryDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<InventoryDialog>();

            MonoSingleton<DialogManager>.Instance.ShowDialog(inventoryDialog);
        }

        private void OnClickContribution()
        {
            TournamentContributionDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<TournamentContributionDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }

        private void OnClickOnline()
        {
            ClanDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ClanDialog>();
            dialog.Init(ClanSystem.Instance.PlayerClan);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }
    }
}
