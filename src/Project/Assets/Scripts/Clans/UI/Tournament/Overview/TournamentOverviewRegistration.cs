/*
 * Shows the registration-phase overview: the tournament name, round count and dates, the story, a
 * countdown to the end of registration, and a reward preview that cycles through reward tiers.
 * Init fills the texts, starts the reward cycle and the phase countdown, and wires both buttons;
 * Update ticks the two timers each frame. Registering checks the member's own permission, then the
 * clan's count of recently active members, then sends the backend request. A successful request
 * asks the overview to pick its panel again, and so does the end of the countdown.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament.Overview
{
    public class TournamentOverviewRegistration : BaseTournamentOverviewPanel
    {
        [SerializeField]                        [NotNull] private Text                   tournamentNameText;
        [SerializeField]                        [NotNull] private Text                   tournamentDateText;
        [SerializeField]                        [NotNull] private Text                   tournamentStoryText;
        [SerializeField]                        [NotNull] private Text                   tournamentTimerText;

        [SerializeField]                        [NotNull] private Text                   rewardTitleText;
        [SerializeField]                        [NotNull] private TournamentRewardDrawer rewardDrawer;
        
        [SerializeField]        [NotNull] private HopeButton registerButton;
        [SerializeField]        [NotNull] private HopeButton rewardsButton;
        [SerializeField] private          float              rewardSwitchingTime = 5f;

        private   CountdownTimer  RewardSwitchingTimer = new CountdownTimer();
        /// <summary>
        /// Rewards keyed by tier. RewardSwitching looks up every index from Count - 1 down to 0, so
        /// it needs at least one entry and keys covering 0..Count-1.
        /// </summary>
        private Dictionary<int, TournamentRewardInfo> rewardsInfo;
        private                                                                  int                currentRewardShowIndex;
        private                                                                  TournamentDataLiveOps tournamentData;
        private                                                                   CountdownTimer        phaseTimer;
        public override TournamentOverview.OverviewPanelType GetPanelType()      => TournamentOverview.OverviewPanelType.Registration;
        private                                               DateTime              registerStartTime => tournamentData.RegistrationStartDate;
        private                                               DateTime              registerEndTime   => tournamentData.RegistrationEndDate;
        public override void Init(TournamentOverview overview)
        {
            base.Init(overview);
            tournamentData = overview.GetTournamentData();

            tournamentNameText.text = tournamentData.LocalizationName.Get();

            var tournamentStartDate = TimeFormat.Format(tournamentData.StartDate);
            var tournamentEndDate   = TimeFormat.Format(tournamentData.GetTournamentEndDate());
            tournamentDateText.text = string.Format("tournament/overview/round-date-format".Get(), tournamentData.RoundAmount, tournamentStartDate, tournamentEndDate);
            
            tournamentStoryText.text = tournamentData.LocalizationStory.Get();

            rewardsInfo            = tournamentData.GetTournamentEndReward();
            // The cycle starts at the highest key and walks downward. With three rewards it shows
            // 2, then 1, then 0, then 2 again.
            currentRewardShowIndex = rewardsInfo.Count - 1;
            RewardSwitchingTimer.TimerFinished += RewardSwitching;
            // Called once directly so a tier is visible at once. This call also starts the first
            // countdown, and each finish calls it again.
            RewardSwitching();
            rewardsButton.ButtonClicked += OnClickRewardsPanel;
            registerButton.ButtonClicked += OnClickRegister;
            // Whether the button is clickable is decided once here, by comparing server time
            // against the registration window. It is not re-evaluated while the panel stays open.
            registerButton.interactable = CheckRegisterCondition();

            phaseTimer = new CountdownTimer();
            // Counts down to the end of registration. Each tick refreshes the timer text, and the
            // finish asks the overview to re-pick its panel.
            phaseTimer.StartCountdown(registerEndTime);
            phaseTimer.TimeUpdated += SetTime;
            phaseTimer.TimerFinished += OnPhaseTimerFinish;
        }

        private void OnPhaseTimerFinish()
        {
            overview.UpdateOverviewPanel();
        }

        public override void Close()
        {
            phaseTimer.TimeUpdated -= SetTime;
            phaseTimer.TimerFinished -= OnPhaseTimerFinish;
            base.Close();
        }

        private bool CheckRegisterCondition()
        {
            var serverUTCDateTimeNow = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
            // Half-open window: the start instant is inside it and the end instant is not. Server
            // time is used, converted from its timestamp.
            return (serverUTCDateTimeNow >= registerStartTime) && (serverUTCDateTimeNow < registerEndTime);
        }

        private bool CheckClanQualified()
        {
            var config = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig;
            var serverNow = MonoSingleton<BackendService>.Instance.ServerDateTime;
            var participatedPlayerCount = 0;
            var members = Singleton<ClanSystem>.Instance.PlayerClan.Members;
            foreach (var member in members)
            {
                var memberData = member.Data;
                // TimeSpan.Days truncates to whole days. With ClanInactivePlayerTime 3, a member
                // last active 2 days 23 hours ago gives 2 and is counted; one last active exactly
                // 3 days ago gives 3 and is not.
                var inactiveDays = (serverNow - memberData.ActiveTimeStamp).Days;
                if (inactiveDays < config.ClanInactivePlayerTime)
                {
                    participatedPlayerCount += 1;
                }
            }
            // For example, 5 active members against a requirement of 5 passes, and 4 does not.
            var isPassed = participatedPlayerCount >= config.TournamentClanMemberRequirement;
            return isPassed;
        }

        private void SetTime(TimeSpan time)
        {
            var formattedTime = TimeFormat.Format(time, TimeFormat.Component.Auto, TimeFormat.Component.Second);
            tournamentTimerText.text = formattedTime;
        }

        /// <summary>
        ///     Register Tournament Button Onclick method.
        ///     In button push, check if Clan is eligible to register Tournament.
        ///     If not eligible, then show alert popup
        ///     If eligible, check backend whether registering request is valid or not
        /// </summary>
        private void OnClickRegister()
        {
            var currentClanMember = Singleton<ClanSystem>.Instance.PlayerClan.GetCurrentPlayerClanMember();
            // The member's own permission is checked first; the clan's active-member count is
            // computed only when it passes.
            if (currentClanMember.CanRegisterTournament())
            {
                var clanQualifiedToRegisterTournament = CheckClanQualified();
                if (clanQualifiedToRegisterTournament)
                {
                    Singleton<ClanSystem>.Instance.PlayerClan.TournamentManager.RegisterTournament(overview.GetTournamentData().TournamentID, (isSuccess, result) =>
                    {
                        // A failed request leaves the panel as it is. On success the overview
                        // re-picks, which shows the Started panel once the clan's stored
                        // tournament ID matches this tournament.
                        if (!isSuccess) return;
                        overview.UpdateOverviewPanel();
                    });
                }
                else
                {
                    var popup = HopeDialogHelper.ShowConfirmation("tournament/qualified-popup-title".Get(), "tournament/qualified-popup-message".Get(), result =>
                    {
                        // A false result comes from the No button, relabelled View Rules below,
                        // and moves to the Rules tab. The OK answer does nothing further.
                        if (!result) overview.ChangeTournamentTab(TournamentTabType.Rules);
                    });
                    popup.SetYesButtonText("common/buttons/ok".Get());
                    popup.SetNoButtonText("tournament/common/view-rules".Get());
                }
            }
            else
            {
                HopeDialogHelper.ShowMessage("tournament/overview/unable-to-register".Get(), "tournament/overview/unable-to-register-message".Get());
            }
        }

        private void RewardSwitching()
        {
            // The title is formatted with the tier key itself, before the index moves on.
            rewardTitleText.text = string.Format("tournament/common/win-rewards".Get(), currentRewardShowIndex);
            SetupRewardsDrawer(rewardsInfo[currentRewardShowIndex]);
            // Restart the countdown. Its finish calls this method again, so the cycle runs for as
            // long as Update ticks the timer.
            RewardSwitchingTimer.StartCountdown(TimeSpan.FromSeconds(rewardSwitchingTime));
            currentRewardShowIndex--;
            if (currentRewardShowIndex < 0)
            {
                currentRewardShowIndex = rewardsInfo.Count - 1;
            }
        }

        /// <summary>
        /// Setup Tournament Rewards Drawer
        /// </summary>
        /// <param name="rewardInfo"></param>
        private void SetupRewardsDrawer(TournamentRewardInfo rewardInfo)
        {
            rewardDrawer.Setup(rewardInfo, false);
        }

        private void OnClickRewardsPanel()
        {
            overview.ChangeTournamentTab(TournamentTabType.Rewards);
        }

        /// <summary>
        /// Both timers advance only here. phaseTimer is created in Init, which TournamentOverview
        /// calls right after instantiating the panel, so it exists before the first Update.
        /// </summary>
        private void Update()
        {
            RewardSwitchingTimer.UpdateTimer();
            phaseTimer.UpdateTimer();
        }
    }
}
