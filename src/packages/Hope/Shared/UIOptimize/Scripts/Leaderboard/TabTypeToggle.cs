/*
 * Toggle bound to one leaderboard tab. Selecting it tells the dialog to switch to that tab, and it
 * stays active only while the given leaderboard type belongs to that tab.
 */
using TaltaTix.Hope.Leaderboard;
using UnityEngine;

namespace TaltaTix.Hope.UI.Leaderboard
{
    public class TabTypeToggle : LeaderboardBaseToggle
    {
        [SerializeField] private LeaderboardTabType tabType;

        protected override void OnValueChanged(bool isSelected)
        {
            if (isSelected)
            {
                dialog.OnSelected(tabType);
            }
        }

        public override void ActiveByType(LeaderboardType type)
        {
            if (type.TabType == tabType) SetActive(true);
            else SetActive(false);
        }
    }
}
