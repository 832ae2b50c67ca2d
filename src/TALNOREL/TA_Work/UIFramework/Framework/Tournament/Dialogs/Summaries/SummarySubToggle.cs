/*
 * Toggle for one tab of the tournament summary. On each value change it shows or hides a highlight
 * and switches the label between the active and inactive colours. When turned on, it also raises
 * OnTabSelected with its configured tab.
 */
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class SummarySubToggle : TAToggle
    {
        [SerializeField, NotNull] private TournamentSummary.SummaryTab tabName;
        [SerializeField, NotNull] private Transform highlight;
        [SerializeField, NotNull] private Text tabNameText;
        [SerializeField] private Color activeTextColor;
        [SerializeField] private Color inactiveTextColor;
        

        public event System.Action<TournamentSummary.SummaryTab> OnTabSelected;

        protected override void Awake()
        {
            // The listener is added in Awake and removed in OnDestroy, so the handler is tied to
            // this object's lifetime.
            onValueChanged.AddListener(OnTabChanged);
        }

        protected override void OnDestroy()
        {
            onValueChanged.RemoveListener(OnTabChanged);
        }

        private void OnTabChanged(bool isOn)
        {
            highlight.gameObject.SetActive(isOn);
            if (isOn)
            {
                // Only the on transition raises the event, so turning a tab off never reports a
                // selection.
                OnTabSelected.InvokeIfNotNull(tabName);
                tabNameText.color = activeTextColor;
            }
            else
            {
                tabNameText.color = inactiveTextColor;
            }
        }
    }
}
