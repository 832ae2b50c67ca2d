/*
 * Base for leaderboard tab toggles. SetActive sets isOn, swaps the active and inactive panels and
 * sets the text color in one step. Awake routes onValueChanged to the virtual OnValueChanged, and
 * the dialog comes from the inspector or from Init.
 */
using TaltaTix.Hope.Leaderboard;
using TaltaTix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Leaderboard
{
    public class LeaderboardBaseToggle : TAToggle
    {
        [SerializeField] protected GameObject activePanel = default;
        [SerializeField] protected GameObject inactivePanel = default;

        [SerializeField] protected Color textActiveColor;
        [SerializeField] protected Color textInactiveColor;

        [SerializeField] protected LeaderboardDialog dialog;

        [SerializeField] private Text tabText;

        public void SetHeader(string str)
        {
            tabText.text = str;
        }

        public void Init(LeaderboardDialog leaderboardDialog)
        {
            // Replaces any dialog assigned in the inspector.
            dialog = leaderboardDialog;
        }
        
        public virtual void SetActive(bool isActive)
        {
            isOn = isActive;
            activePanel.SetActive(isActive);
            inactivePanel.SetActive(!isActive);

            tabText.color = isActive ? textActiveColor : textInactiveColor;
        }

        protected override void Awake()
        {
            // Registered once per instance; subclasses override OnValueChanged instead of adding
            // their own listeners.
            onValueChanged.AddListener(OnValueChanged);
        }

        /// <summary>
        /// No-op default; subclasses react to selection here.
        /// </summary>
        protected virtual void OnValueChanged(bool isSelected)
        {
        }

        /// <summary>
        /// No-op default; subclasses decide whether a given leaderboard type activates them.
        /// </summary>
        public virtual void ActiveByType(LeaderboardType type)
        {
        }
    }
}
