/*
 * A leaderboard tab bound to one LeaderboardDataType. Becoming selected reports that type to the
 * dialog, and ActiveByType turns the tab on only when the given type's DataType matches.
 */
using TaltaTix.Hope.Leaderboard;
using TaltaTix.UI;
using UnityEngine;

namespace TaltaTix.Hope.UI.Leaderboard
{
    public class DataTypeToggle : LeaderboardBaseToggle
    {
        [SerializeField] private LeaderboardDataType dataType;

        protected override void OnValueChanged(bool isSelected)
        {
            // Deselection is ignored; only the newly selected tab notifies the dialog.
            if (isSelected)
            {
                dialog.OnSelected(dataType);
            }
        }


        public override void ActiveByType(LeaderboardType type)
        {
            // Tabs whose data type does not match are switched off, which keeps one tab per data
            // type highlighted.
            if (type.DataType == dataType)
            {
                SetActive(true);
            }
            else
            {
                SetActive(false);
            }
        }
    }
}
