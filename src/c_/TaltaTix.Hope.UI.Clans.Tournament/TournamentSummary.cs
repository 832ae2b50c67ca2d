/*
 * Runs the summary tab of the tournament dialog, which has its own sub-tabs for results, rewards
 * and MVP. A sub-tab page is instantiated from its prefab the first time it is selected, cached by
 * tab, and from then on only shown or hidden. A countdown timer advanced in Update forwards the
 * remaining time to every cached page, and changes to the tournament info or clan data re-apply
 * that state. When the clan is not registered in the shown tournament, a notice panel appears and
 * all cached pages are destroyed.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.UI;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentSummary : BaseTournamentContent
    {
        public enum SummaryTab
        {
            /// <summary>
            /// Marks that no sub-tab has been selected yet.
            /// </summary>
            None,
            Results, 
            Rewards,
            MVP,
        }
        [Serializable]
        public class SummaryContentData
        {
            public SummaryTab TabName;
            public SummarySubToggle SubToggle;
            public BaseSummarySubContent SubContentPrefab;
        }

        [SerializeField] private SummaryContentData[] contentData;
        [SerializeField] private Transform contentParent;
        [SerializeField] private GameObject notParticipatePanel;

        private const SummaryTab defaultTab = SummaryTab.Results;
        
        private ClanTournamentInfo tournamentInfo;
        private TournamentManager tournamentManager;
        private SummaryTab currentTab = SummaryTab.None;
        
        private Dictionary<SummaryTab, BaseSummarySubContent> contentDict = new Dictionary<SummaryTab, BaseSummarySubContent>();
        private CountdownTimer timer = new CountdownTimer();
        
        public override TournamentTabType GetTabType() => TournamentTabType.Summary;

        /// <summary>
        /// Unity calls OnEnable before Start on first activation, when no tab is set yet, so this
        /// only re-applies a tab when the object is enabled again.
        /// </summary>
        void OnEnable()
        {
            if (currentTab != SummaryTab.None)
                OnTabSelected(currentTab);
        }

        void Start()
        {
            tournamentManager = ClanSystem.Instance.PlayerClan.TournamentManager;
            tournamentInfo = tournamentManager.CurrentTournamentInfo;

            tournamentManager.CurrentTournamentInfoChanged += OnTournamentInfoChange;
            ClanSystem.Instance.PlayerClan.ClanDataUpdated += OnClanUpdate;
            
            foreach (var data in contentData)
            {
                // The handler is attached before isOn is set, so a selection raised by turning on
                // the results toggle reaches OnTabSelected.
                data.SubToggle.OnTabSelected += OnTabSelected;
                if (data.TabName == SummaryTab.Results)
                    data.SubToggle.isOn = true;
            }

            timer.TimeUpdated += OnTimeUpdated;
            // RefreshTimer reads detailDialog, so the base Init must have run before Start.
            RefreshTimer();
        }

        private void RefreshTimer()
        {
            var phase = detailDialog.TournamentData.GetTournamentPhase();

            // All three waiting or registration phases count down to the tournament start date.
            var registrationPhase = phase == TournamentPhase.Registration || phase == TournamentPhase.WaitingRegistration || phase == TournamentPhase.WaitingTournament;

            if (phase == TournamentPhase.TournamentEnd)
            {
                timer.Stop();
            }
            else if (registrationPhase)
            {
                timer.StartCountdown(detailDialog.TournamentData.StartDate);
            }
            else if (phase == TournamentPhase.RoundBattle)
            {
                timer.StartCountdown(detailDialog.TournamentData.GetCurrentRoundTimeRemaining());
            }
            else if (phase == TournamentPhase.RoundProcessing)
            {
                timer.StartCountdown(detailDialog.TournamentData.GetPhaseTimeRemaining(TournamentPhase.RoundProcessing));
            }
            else
            {
                // Any other phase only logs an assertion and leaves the timer as it was.
                Debug.LogAssertion($"[TOURNAMENT] Tournament phase [{phase}] no handle case");
            }
            
        }

        void OnClanUpdate()
        {
            OnTabSelected(currentTab);
        }

        void OnTournamentInfoChange(ClanTournamentInfo info)
        {
            tournamentInfo = info;
            RefreshTimer();
            // Each cached page gets the new info and, during a round battle or round processing,
            // the remaining time directly; in other phases no time is pushed from here.
            foreach (var content in contentDict)
            {
                content.Value.SetupTournamentInfo(tournamentInfo);
                if (detailDialog.TournamentData.GetTournamentPhase() == TournamentPhase.RoundBattle)
                {
                    content.Value.CountdownUpdate(detailDialog.TournamentData.GetCurrentRoundTimeRemaining());
                }
                else if (detailDialog.TournamentData.GetTournamentPhase() == TournamentPhase.RoundProcessing)
                {
                    content.Value.CountdownUpdate(detailDialog.TournamentData.GetPhaseTimeRemaining(TournamentPhase.RoundProcessing));
                }
            }
        }

        void OnDestroy()
        {
            tournamentManager.CurrentTournamentInfoChanged -= OnTournamentInfoChange;
            ClanSystem.Instance.PlayerClan.ClanDataUpdated -= OnClanUpdate;

            foreach (var data in contentData)
                data.SubToggle.OnTabSelected -= OnTabSelected;
            
            timer.Stop();
            timer.TimeUpdated -= OnTimeUpdated;
        }

        bool IsRegisteredInCurrentTournament()
        {
            bool isRegistered = false;
            
            // A null or empty clan tournament ID counts as not registered.
            if (!string.IsNullOrEmpty(ClanSystem.Instance.PlayerClan.Data.TournamentID))
            {
                isRegistered = ClanSystem.Instance.PlayerClan.Data.TournamentID == detailDialog.TournamentData.TournamentID;
            }

            return isRegistered;
        }
        
        private void OnTabSelected(SummaryTab tab)
        {
            currentTab = tab;
            var isRegistered = IsRegisteredInCurrentTournament();
            notParticipatePanel.SetActive(!isRegistered);

            if (isRegistered)
            {
                if (!contentDict.ContainsKey(tab))
                {
                    // The selected tab must have an entry in contentData; Array.Find returns null
                    // otherwise and reading SubContentPrefab throws.
                    var contentPrefab = Array.Find(contentData, x => x.TabName == tab).SubContentPrefab;
                    var content = Instantiate(contentPrefab);
                    content.transform.SetParent(contentParent, false);
                    content.transform.SetAsFirstSibling();
                    
                    TimeSpan timeRemaining;
                    // Before the start date the page counts down to the start; afterwards it gets
                    // the time left in the current phase.
                    if (BackendService.Instance.ServerDateTime < detailDialog.TournamentData.StartDate)
                        timeRemaining = detailDialog.TournamentData.StartDate - BackendService.Instance.ServerDateTime;
                    else
                    {
                        var tournamentPhase = detailDialog.TournamentData.GetTournamentPhase();
                        timeRemaining = detailDialog.TournamentData.GetPhaseTimeRemaining(tournamentPhase);
                    }
                    
                    // Init runs before the first CountdownUpdate, and the page is cached only
                    // after both calls.
                    content.Init(detailDialog.TournamentData, tournamentInfo);
                    content.CountdownUpdate(timeRemaining);
                    contentDict.Add(tab, content);
                }

                foreach (var i in contentDict)
                {
                    // Other pages are deactivated, not destroyed, so they stay cached and still
                    // receive timer updates through OnTimeUpdated.
                    i.Value.gameObject.SetActive(i.Key == tab);
                }
            }
            else
            {
                foreach (var i in contentDict)
                {
                    Destroy(i.Value.gameObject);
                }
                // Clearing after destroying lets a later selection, once registered, build fresh
                // pages with a new Init.
                contentDict.Clear();
            }
        }

        private void OnTimeUpdated(TimeSpan timeRemaining)
        {
            foreach (var content in contentDict)
            {
                content.Value.CountdownUpdate(timeRemaining);
            }
        }

        private void Update()
        {
            // The timer advances only while this component is active and enabled, since Unity
            // calls Update only then.
            timer.UpdateTimer();
        }
    }
}
