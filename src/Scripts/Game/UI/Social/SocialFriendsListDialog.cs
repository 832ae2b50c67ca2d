/*
 * A dialog that shows the player's social friends on a leaderboard. Friend lists come from the
 * platform at creation when already logged in, or from the Facebook platform's FriendInfoReceived
 * event while the dialog is active. Each list switches to the loading panel and requests a friends
 * leaderboard from LeaderboardManager. The manager's DataUpdated event then shows the friends
 * panel and refills the leaderboard panel.
 */
using System.Linq;
using UnityEngine;
using TaltaTix.Dialog;
using TaltaTix.Hope.Leaderboard;
using TaltaTix.Hope.UI.Leaderboard;
using TaltaTix.SocialMedia;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Social
{
    public class SocialFriendsListDialog : BaseDialog
    {
        [SerializeField] private GameObject panelLoading;
        [SerializeField] private GameObject panelFriends;
        [SerializeField] private RectTransform itemsContainer;
        [SerializeField] private GameObject itemPrefab;
        [SerializeField] private LeaderboardPanel leaderboardPanel;

        private ISocialMediaPlatform socialPlatform;

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }
        protected override void OnCreated()
        {
            base.OnCreated();

            this.socialPlatform = Singleton<PlatformManager>.Instance.GetDefault();
            // This subscription lasts for the dialog's lifetime and is removed in OnDestroy.
            Singleton<LeaderboardManager>.Instance.DataUpdated += this.OnLeaderboardDataUpdated;

            // Passing null hides both panels until friends or leaderboard data arrive.
            this.SetActivePanel(null);

            if (this.socialPlatform.IsLoggedIn())
            {
                var friends = this.socialPlatform.GetFriends();
                this.GetFriends(friends.ToArray());
            }
        }
        protected override void OnActive()
        {
            var fbPlatform = this.socialPlatform as FacebookPlatform;
            // Assumes the default platform is a FacebookPlatform. The handler is attached only
            // while active and is removed again in OnInactive.
            fbPlatform.FriendInfoReceived += this.GetFriends;

            base.OnActive();
        }

        protected override void OnInactive()
        {
            var fbPlatform = this.socialPlatform as FacebookPlatform;
            fbPlatform.FriendInfoReceived -= this.GetFriends;

            base.OnInactive();
        }

        private void GetFriends(SocialMediaUser[] friends)
        {
            var socialFriends = friends.ToList();
            this.SetActivePanel(this.panelLoading);
            // The result arrives asynchronously through DataUpdated, which ends the loading state.
            Singleton<LeaderboardManager>.Instance.GetFriendsLeaderboard(socialFriends);
        }

        /// <summary>
        /// Activates the panel that matches the argument and deactivates the other; any other
        /// value, including null, hides both.
        /// </summary>
        private void SetActivePanel(GameObject panel)
        {
            this.panelLoading.SetActive(panel == this.panelLoading);
            this.panelFriends.SetActive(panel == this.panelFriends);
        }

        private void UpdatePanel()
        {
            this.SetActivePanel(this.panelFriends);
            this.leaderboardPanel.Clear();
        }

        private void NoFriend()
        {
            this.UpdatePanel();
        }

        private void OnLeaderboardDataUpdated(BaseLeaderboardItemData[] data, LeaderboardType type)
        {
            // The panel is cleared first so the new data starts from an empty list. Every update
            // is shown under the PVP tab, whatever its type.
            this.UpdatePanel();
            this.leaderboardPanel.InitOrUpdateItems(data, type, LeaderboardTabType.PVP);
        }

        private void OnDestroy()
        {
            // Only unsubscribes when a LeaderboardManager instance exists.
            if (Singleton<LeaderboardManager>.HasInstance)
            {
                Singleton<LeaderboardManager>.Instance.DataUpdated -= this.OnLeaderboardDataUpdated;
            }
        }
    }
}
