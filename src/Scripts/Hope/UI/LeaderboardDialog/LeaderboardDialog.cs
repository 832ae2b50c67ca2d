/*
 * Runs the leaderboard dialog. Tab toggles and data-type choices call OnSelected, which raises
 * PanelTypeChange. The dialog's own handler for that event stores the new type, updates every
 * toggle, clears the panel and asks LeaderboardManager for data. Results come back through
 * DataUpdated and are shown only when their type equals the current one. Awake must run before
 * Start so the handler is attached before Start raises the first PVP selection.
 */
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.Leaderboard;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Leaderboard
{
    public class LeaderboardDialog : BaseDialog
    {
        [SerializeField] [NotNull] private LeaderboardPanel contentPanel;

        [SerializeField] private LeaderboardBaseToggle[] tabToggles;
        [SerializeField] private PrefabPlaceholder topbarPlaceholder;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        public Action<LeaderboardType> PanelTypeChange;

        public LeaderboardType currentType { get; private set; }

        /// <summary>
        /// Picking the tab that is already open does nothing. Otherwise the manager turns the tab
        /// into a full LeaderboardType, with the data type it chooses for that tab.
        /// </summary>
        public void OnSelected(LeaderboardTabType tabType)
        {
            if (currentType.TabType != tabType)
            {
                var newLeaderboardType = Singleton<LeaderboardManager>.Instance.GetLeaderboardTypeByTabType(tabType);
                PanelTypeChange?.InvokeIfNotNull(newLeaderboardType);
                Singleton<SoundManager>.Instance.Play(SoundIDs.GeneralClick.Path);
            }
        }

        /// <summary>
        /// Keeps the current tab and swaps only the data type, so the tab toggle stays the same.
        /// </summary>
        public void OnSelected(LeaderboardDataType dataType)
        {
            if (currentType.DataType != dataType)
            {
                var newLeaderboardType = new LeaderboardType(currentType.TabType, dataType);
                PanelTypeChange?.InvokeIfNotNull(newLeaderboardType);
                Singleton<SoundManager>.Instance.Play(SoundIDs.TabSwitch.Path);
            }

        }

        private void Awake()
        {
            for (int i = 0; i < tabToggles.Length; ++i)
            {
                tabToggles[i].Init(this);
            }

            Singleton<LeaderboardManager>.Instance.DataUpdated += OnUpdateLeaderboardPanel;
            Singleton<LeaderboardManager>.Instance.ClearData();
            // Attached here so the PanelTypeChange raised in Start reaches OnPanelTypeChange and
            // sends the first request.
            PanelTypeChange += OnPanelTypeChange;
        }

        private void Start()
        {
            // The dialog always opens on the PVP tab. Raising the event below then syncs the
            // toggles and requests data.
            currentType = Singleton<LeaderboardManager>.Instance.GetLeaderboardTypeByTabType(LeaderboardTabType.PVP);

            if (PanelTypeChange != null)
                PanelTypeChange(currentType);

            // Create topbar
            var topbar = topbarPlaceholder.Instantiate<TopBar>();
            topbar.SetTitle(LocalizationKeyExtension.Get("common/top-bar/title-leaderboard", null, true));
        }

        private void RequestLeaderboardData(LeaderboardType type)
        {
            contentPanel.Clear();

            // The loading overlay appears only when the manager reports that a request was sent.
            // Otherwise the panel stays empty.
            if (Singleton<LeaderboardManager>.Instance.SendRequestByType(type))
            {
                LoadingOverlay.ShowLoading(true);
            }
        }

        private void OnUpdateLeaderboardPanel(BaseLeaderboardItemData[] items, LeaderboardType type)
        {
            var leaderboardTypeCompare = new LeaderboardTypeComparer();
            // A response for a type the user has already left is dropped, and the overlay stays up
            // until a matching response arrives.
            if (leaderboardTypeCompare.Equals(currentType, type))
            {
                contentPanel.SetShouldDisplayTransition(true);
                contentPanel.InitOrUpdateItems(items, type, currentType.TabType);
                LoadingOverlay.LoadingFinish();
            }
        }

        private void OnPanelTypeChange(LeaderboardType panelType)
        {
            currentType = new LeaderboardType(panelType.TabType, panelType.DataType);

            foreach (var tab in tabToggles)
            {
                tab.ActiveByType(currentType);
            }

            RequestLeaderboardData(currentType);
        }

        private void OnDestroy()
        {
            // Checked with HasInstance so teardown only unsubscribes from a manager that still
            // exists.
            if (Singleton<LeaderboardManager>.HasInstance)
            {
                Singleton<LeaderboardManager>.Instance.DataUpdated -= OnUpdateLeaderboardPanel;
            }
        }
    }
}
