/*
 * Abstract base for the tournament dialog's tab contents. Init keeps a reference to the owning
 * dialog for subclasses, and each subclass reports which tab type it fills.
 */
using TaltaTix.Hope.PlayerManagement;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.UI.Common;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public abstract class BaseTournamentContent : MonoBehaviour
    {
        protected TournamentDialog detailDialog;

        /// <summary>
        /// Overrides should call base so that detailDialog is set.
        /// </summary>
        public virtual void Init(TournamentDialog detailDialog)
        {
            this.detailDialog = detailDialog;
        }

        public abstract TournamentTabType GetTabType();
    }
}
