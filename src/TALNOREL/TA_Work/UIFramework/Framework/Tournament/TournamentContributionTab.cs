/*
 * Tab toggle for the contribution dialog. After the base handling, it raises TabChanged with its
 * configured clan tab only when switched on.
 */
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentContributionTab : TournamentBaseTab
    {
        public event System.Action<TournamentContributionDialog.ContributionTab> TabChanged;

        [SerializeField] private TournamentContributionDialog.ContributionTab tabType;

        public TournamentContributionDialog.ContributionTab TabType => tabType;

        protected override void OnValueChanged(bool isOn)
        {
            base.OnValueChanged(isOn);
            if (isOn)
            {
                TabChanged.InvokeIfNotNull(TabType);
            }
        }
    }
}
