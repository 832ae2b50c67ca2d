/*
 * Overview tab of the tournament dialog. It keeps one sub-panel (Registration, Started or Result)
 * under contentPanel, chosen from the tournament phase and from whether the player clan is
 * registered. UpdateOverviewPanel runs on Init, on each tournament-info change, on each clan data
 * update, and whenever a sub-panel asks for it. It maps phase and registration to a panel type and
 * replaces the current panel only when the type differs. Sub-panels receive this object in their
 * Init and use it for tournament data, registration status and tab changes.
 */
using System.Linq;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Clans.Tournament.Overview;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentOverview : BaseTournamentContent
    {
        [SerializeField] [NotNull] private Transform                                  contentPanel;
        [SerializeField] [NotNull] private TournamentOverviewRegistration             registrationContentPrefab;
        [SerializeField] [NotNull] private TournamentOverviewResult                   resultContentPrefab;
        [SerializeField] [NotNull] private TournamentOverviewStarted                  startedContentPrefab;
        
        /// <summary>
        /// None marks an unexpected phase; the other values name the three sub-panel prefabs.
        /// </summary>
        public    enum OverviewPanelType { None, Registration, Result, Started }
        private   TournamentManager            tournamentManager;
        private   BaseTournamentOverviewPanel  currentPanel;
        public override TournamentTabType      GetTabType() => TournamentTabType.Overview;

        public override void Init(TournamentDialog dialog)
        {
            base.Init(dialog);
            tournamentManager = Singleton<ClanSystem>.Instance.PlayerClan.TournamentManager;
            // The first panel is built before the event subscriptions below.
            UpdateOverviewPanel();
            tournamentManager.CurrentTournamentInfoChanged += OnTournamentInfoChange;
            Singleton<ClanSystem>.Instance.PlayerClan.ClanDataUpdated += UpdateOverviewPanel;
        }

        private void OnTournamentInfoChange(ClanTournamentInfo obj)
        {
            UpdateOverviewPanel();
        }

        public void UpdateOverviewPanel()
        {
            // GetOverviewPanelTypeWithPhase also shows the panel it picks.
            GetOverviewPanelTypeWithPhase(GetTournamentData().GetTournamentPhase());
        }

        public TournamentDataLiveOps GetTournamentData()
        {
            return detailDialog.TournamentData;
        }

        public void ChangeTournamentTab(TournamentTabType tabType)
        {
            detailDialog.ForceChangeTab(tabType);
        }

        /// <summary>
        /// Check if registered in Latest Tournament
        /// If Player Clan's TournamentID is different from registered TournamentDataLiveOps id, then registered = false
        /// </summary>
        /// <returns></returns>
        public bool IsRegisteredInCurrentTournament()
        {
            var isRegistered = false;
            // A null or empty clan tournament ID always means not registered; otherwise the ID
            // must equal this tournament's ID.
            if (!string.IsNullOrEmpty(Singleton<ClanSystem>.Instance.PlayerClan.Data.TournamentID))
            {
                isRegistered = Singleton<ClanSystem>.Instance.PlayerClan.Data.TournamentID == GetTournamentData().TournamentID;
            }
            return isRegistered;
        }

        private void GetOverviewPanelTypeWithPhase(TournamentPhase phase)
        {
            var isRegistered    = IsRegisteredInCurrentTournament();
            var showPanel = OverviewPanelType.None;
            switch (phase)
            {
                // In the Registration phase a registered clan sees Started, and any other clan
                // sees Registration.
                case TournamentPhase.Registration:
                    if (isRegistered)
                    {
                        // Player Clan is registered in current tournament => Show 'Started' panel
                        showPanel = OverviewPanelType.Started;
                    }
                    else
                    {
                        // Player Clan is NOT registered in current tournament => Show 'Registration' panel
                        showPanel = OverviewPanelType.Registration;
                    }
                    break;

                // During the waiting and round phases an unregistered clan sees Result, which
                // describes the tournament it is not part of.
                case TournamentPhase.WaitingTournament:
                case TournamentPhase.RoundBattle:
                case TournamentPhase.RoundProcessing:
                    if (isRegistered)
                    {
                        // Player Clan is registered in current tournament => Show 'Started' panel
                        showPanel = OverviewPanelType.Started;
                    }
                    else
                    {
                        // Player Clan is not registered in current tournament => Show 'Result' panel
                        showPanel = OverviewPanelType.Result;
                    }
                    break;

                // After the end every clan sees Result, registered or not. The Result panel itself
                // chooses between the final row and a description.
                case TournamentPhase.TournamentEnd: // 토너먼트 종료 종료
                    showPanel = OverviewPanelType.Result;
                    break;

                default:
                    // Any other phase value, such as None, reaches the assert and leaves showPanel
                    // at None.
                    Debug.Assert(false, "Tournament phase should not be phase 'None'");
                    break;
            }
            ShowOverviewContentPanelWithType(showPanel, isRegistered);
        }

        private void ShowOverviewContentPanelWithType(OverviewPanelType type, bool isRegistered)
        {
            if (currentPanel != null)
            {
                // When the type matches the current panel, that panel is kept, so repeated events
                // do not rebuild it or reset its timers.
                if (type == currentPanel.GetPanelType()) return;
                // The old panel is closed before the new one is instantiated.
                currentPanel.Close();
            }
            switch (type)
            {
                case OverviewPanelType.Started:
                    currentPanel = CreateContentPanel(startedContentPrefab);
                    break;

                case OverviewPanelType.Registration:
                    currentPanel = CreateContentPanel(registrationContentPrefab);
                    break;

                case OverviewPanelType.Result:
                    currentPanel = CreateContentPanel(resultContentPrefab);
                    break;

                default:
                    Debug.Assert(false, "Overview panel type should not be 'None'");
                    break;
            }
        }

        private T CreateContentPanel<T>(T contentPrefab) where T : BaseTournamentOverviewPanel
        {
            // The local name hides the field; this.contentPanel is the parent transform.
            var contentPanel = Instantiate(contentPrefab, this.contentPanel);
            // Init runs straight after instantiation, so the panel's subscriptions and timers
            // exist before its first Update.
            contentPanel.Init(this);
            return contentPanel;
        }

        private void OnDestroy()
        {
            // Detach from both events this tab subscribed to in Init.
            tournamentManager.CurrentTournamentInfoChanged -= OnTournamentInfoChange;
            if (Singleton<ClanSystem>.HasInstance)
            {
                Singleton<ClanSystem>.Instance.PlayerClan.ClanDataUpdated -= UpdateOverviewPanel;
            }
        }
    }
}
