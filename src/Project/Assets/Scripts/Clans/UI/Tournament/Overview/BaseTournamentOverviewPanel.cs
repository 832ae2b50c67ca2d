/*
 * Base for the sub-panels shown inside the tournament overview tab. Init stores the owning
 * overview and subscribes to the player clan's tournament-info change event. Each change reads the
 * current tournament phase and passes it to OnTournamentPhaseChanged, whose default asks the
 * overview to pick its panel again. Close destroys the panel's GameObject.
 */
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament.Overview
{
    public abstract class BaseTournamentOverviewPanel : MonoBehaviour
    {
        protected TournamentOverview overview;
        public abstract TournamentOverview.OverviewPanelType GetPanelType();

        public virtual void Init(TournamentOverview overview)
        {
            this.overview = overview;
            Singleton<ClanSystem>.Instance.PlayerClan.TournamentManager.CurrentTournamentInfoChanged += OnTournamentInfoChange;
        }

        private void OnTournamentInfoChange(ClanTournamentInfo info)
        {
            OnTournamentPhaseChanged(Singleton<ClanSystem>.Instance.PlayerClan.TournamentManager.GetCurrentTournamentData().GetTournamentPhase());
        }

        public virtual void Close()
        {
            Destroy(gameObject);
        }

        protected virtual void OnTournamentPhaseChanged(TournamentPhase currentPhase)
        {
            overview.UpdateOverviewPanel();
        }

        private void OnDestroy()
        {
            // The unsubscribe runs only while the ClanSystem singleton reports an instance.
            if (Singleton<ClanSystem>.HasInstance)
            {
                Singleton<ClanSystem>.Instance.PlayerClan.TournamentManager.CurrentTournamentInfoChanged -= OnTournamentInfoChange;
            }
        }
    }
}
