/*
 * Shows the overview panel used while the tournament runs or waits for an unregistered clan, and
 * after the end for every clan. Init fills the name, dates and story. UpdateResultByRegisterStatus
 * then shows the clan's final leaderboard row if the clan is registered, or an explanatory text if
 * it is not, and sets a state line from the phase. If a registered clan's final result has not
 * arrived yet, the panel waits for the next tournament-info change and redraws once.
 */
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament.Overview
{
    public class TournamentOverviewResult : BaseTournamentOverviewPanel
    {
        [SerializeField] [NotNull] private Text tournamentNameText;
        [SerializeField] [NotNull] private Text tournamentDateText;
        [SerializeField] [NotNull] private Text tournamentStoryText;
        
        [SerializeField] [NotNull] private Text tournamentStateText;
        [SerializeField] [NotNull] private Text tournamentDescText;

        [SerializeField] [NotNull] private GameObject resultObject;
        
        [SerializeField] private PrefabPlaceholder resultRowPlaceHolder;
        
        public override TournamentOverview.OverviewPanelType GetPanelType() => TournamentOverview.OverviewPanelType.Result;

        private TournamentManager      tournamentManager;
        private TournamentDataLiveOps  tournamentData;
        private TournamentClanResultRowItem      resultRow;
        public override void Init(TournamentOverview overview)
        {
            base.Init(overview);
            tournamentManager = Singleton<ClanSystem>.Instance.PlayerClan.TournamentManager;
            tournamentData = overview.GetTournamentData();

            tournamentNameText.text = tournamentData.LocalizationName.Get();
            
            var tournamentStartDate = TimeFormat.Format(tournamentData.StartDate);
            var tournamentEndDate   = TimeFormat.Format(tournamentData.GetTournamentEndDate());
            tournamentDateText.text = string.Format("tournament/overview/round-date-format".Get(), tournamentData.RoundAmount, tournamentStartDate, tournamentEndDate);
            
            tournamentStoryText.text = tournamentData.LocalizationStory.Get();

            UpdateResultByRegisterStatus();
        }

        protected override void OnTournamentPhaseChanged(TournamentPhase currentPhase)
        {
            // In the Registration phase the overview never shows this panel, so the swap is left
            // to the overview. In every other phase the contents are refreshed in place.
            if (currentPhase != TournamentPhase.Registration)
            {
                UpdateResultByRegisterStatus();
            }
            else
            {
                overview.UpdateOverviewPanel();
            }
        }

        private void UpdateResultByRegisterStatus()
        {
            // Exactly one of the result block and the description text is visible, chosen by
            // registration.
            var isRegistered = overview.IsRegisteredInCurrentTournament();
            resultObject.SetActive(isRegistered);
            tournamentDescText.gameObject.SetActive(!isRegistered);
            SetupResultState();
            if (isRegistered)
            {
                if (tournamentManager.CurrentTournamentInfo != null && tournamentManager.CurrentTournamentInfo.PlayerClanFinalResult != null)
                {
                    ShowClanResultRow(tournamentManager.CurrentTournamentInfo.PlayerClanFinalResult);
                }
                else
                {
                    // 토너먼트 리더보드 로딩이 지연될 때, 토너먼트 끝나고 정보가 업데이트 됨
                    // 그래서 리더보드가 리로드될때까지 일단 기다리기
                    tournamentManager.CurrentTournamentInfoChanged -= OnTournamentInfoUpdate;
                    // Removing first keeps a single subscription even when this method runs
                    // several times before the data arrives.
                    tournamentManager.CurrentTournamentInfoChanged += OnTournamentInfoUpdate;
                }
            }
            else
            {
                SetupResultDescription();
            }
        }

        private void OnTournamentInfoUpdate(ClanTournamentInfo obj)
        {
            // One-shot handler: it detaches itself first. The this == null test is Unity's
            // destroyed-object check, so a panel closed while waiting does not touch its UI.
            tournamentManager.CurrentTournamentInfoChanged -= OnTournamentInfoUpdate;
            if (this == null)
            {
                return;
            }
            UpdateResultByRegisterStatus();
        }

        private void SetupResultDescription()
        {
            var tournamentPhase = tournamentData.GetTournamentPhase();
            // A force-ended tournament takes precedence over every phase-based text.
            if (Singleton<ClanSystem>.Instance.PlayerClan.Data.ForceEndedTournamentID == tournamentData.TournamentID) // 토너먼트가 강제로 종료 되었으면
            {
                tournamentDescText.text = "tournament/overview/force-ended-tournament".Get();
            }
            else if (tournamentPhase == TournamentPhase.WaitingTournament || tournamentPhase == TournamentPhase.RoundBattle || tournamentPhase == TournamentPhase.RoundProcessing) // 토너먼트 멤버가 매칭완료 후 시작 전 또는 라운드가 진행 중이면
            {
                tournamentDescText.text = "tournament/overview/tournament-started-not-registered".Get();
            }
            else if (tournamentPhase == TournamentPhase.TournamentEnd)
            {
                tournamentDescText.text = "tournament/overview/tournament-ended-not-registered".Get();
            }
            else
            {
                var log = $"Tournament phase not match with overview result content. Shouldn't be phase : {tournamentPhase.ToString()}";
            }
        }
        
        private void SetupResultState()
        {
            var tournamentPhase = tournamentData.GetTournamentPhase();
            if (tournamentPhase == TournamentPhase.WaitingTournament || tournamentPhase == TournamentPhase.RoundBattle || tournamentPhase == TournamentPhase.RoundProcessing) // 토너먼트 멤버가 매칭완료 후 시작 전 또는 라운드가 진행 중이면
            {
                tournamentStateText.text = "tournament/overview/tournament-started".Get();
            }
            else if (tournamentPhase == TournamentPhase.TournamentEnd)
            {
                tournamentStateText.text = "tournament/overview/tournament-ended".Get();
            }
            else
            {
                var log = $"Tournament phase not match with overview result content. Shouldn't be phase : {tournamentPhase.ToString()}";
            }
        }
        private void ShowClanResultRow(TournamentLeaderboardItem leaderboardItem)
        {
            // The row is created from the placeholder only on the first call and reused afterward,
            // so redraws do not add rows.
            if (resultRow == null)
            {
                resultRow = resultRowPlaceHolder.Instantiate<TournamentClanResultRowItem>();
            }
            
            resultRow.Init(leaderboardItem);
            // The row is set up from the clan's rank, and SetCurrentFrame(false) leaves its
            // highlight frame off.
            resultRow.SetupByRank(leaderboardItem.Rank);
            resultRow.SetCurrentFrame(false);
            resultRow.SetActive(true);
        }
    }
}
