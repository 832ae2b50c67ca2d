/*
 * Fills a virtualized, scrollable leaderboard of players or clans using pooled row objects.
 * InitOrUpdateItems sorts the entries, assigns ranks from 1 and registers one fixed-height row per
 * entry with the render controller. The controller then calls CreateItem and RemoveItem as rows
 * enter and leave view, and these rent and return pooled items. While transitions are on, each new
 * row fades in one step later than the previous one, and any scroll turns transitions off. Awake
 * sets up the pool and OnDestroy removes it.
 */
using System.Linq;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Leaderboard;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Localization;
using TaltaTix.Pooling;
using TaltaTix.SocialMedia;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Leaderboard
{
    public class LeaderboardPanel : MonoBehaviour
    {
        private const string itemPoolName = "leaderboard_item";
        private const int startRankNumber = 1;

        [SerializeField, NotNull] private Transform content;
        [SerializeField, NotNull] private PoolObject itemPrefab;
        [SerializeField] private PoolOptions poolOption;
        [SerializeField] private float contentHeight = 150f;
        [SerializeField] private bool showFacebookName;
        [SerializeField, NotNull] private LeaderboardRenderController renderController;
        [SerializeField, NotNull] private UnityEngine.UI.ScrollRect scrollRect;
        [SerializeField] private float transitionDelayInterval = 0.2f;

        public bool ShouldDisplayTransition { get; private set; }

        private ISocialMediaPlatform socialPlatform;
        private float fadeInDelay;

        /// <summary>
        /// leaderboardData must be an array of the concrete type that matches type.DataType,
        /// because the cast to a player or clan array is chosen from that field.
        /// </summary>
        public void InitOrUpdateItems(BaseLeaderboardItemData[] leaderboardData, LeaderboardType type, LeaderboardTabType tabType)
        {
            Debug.Assert(leaderboardData != null, "LeaderboardData cannot be null");
            Debug.Assert(type != null, "LeaderboardType cannot be null");

            // Resetting the delay makes the first row created after a refresh fade in with no
            // wait.
            fadeInDelay = 0f;

            int rankCount = startRankNumber;

            renderController.Clear();

            if (type.DataType == LeaderboardDataType.Player)
            {
                LeaderboardPlayerItemData[] playerData = leaderboardData as LeaderboardPlayerItemData[];
                Debug.Assert(playerData.Length > 0, $"There is no leaderboard player item");

                // Player rows are sorted highest first, by PVP rating on the PVP tab and by
                // seasonal score otherwise, with player level breaking ties. Ranks follow this
                // order, so the top entry gets rank 1.
                if (tabType == LeaderboardTabType.PVP)
                    playerData = playerData.OrderByDescending(o => o.PvpRating).ThenByDescending(o => o.PlayerLevel).ToArray();
                else
                    playerData = playerData.OrderByDescending(o => o.CurrentSeasonalTotalScore).ThenByDescending(o => o.PlayerLevel).ToArray();

                foreach (LeaderboardPlayerItemData itemInfo in playerData)
                {
                    var payload = new LeaderboardRenderPayload(rankCount, itemInfo, type);
                    renderController.AddRowInfo(contentHeight, payload);
                    rankCount += 1;
                }
            }
            else
            {
                LeaderboardClanItemData[] clanData = leaderboardData as LeaderboardClanItemData[];
                Debug.Assert(clanData.Length > 0, $"There is no leaderboard clan item");

                // Clans have no tie-breaker. The LINQ sort is stable, so clans with equal keys
                // keep their incoming order and take consecutive ranks.
                if (tabType == LeaderboardTabType.PVP)
                    clanData = clanData.OrderByDescending(o => o.CurrentClanStrength).ToArray();
                else
                    clanData = clanData.OrderByDescending(o => o.CurrentSeasonalClanTotalScore).ToArray();

                foreach (LeaderboardClanItemData itemInfo in clanData)
                {
                    var payload = new LeaderboardRenderPayload(rankCount, itemInfo, type);
                    renderController.AddRowInfo(contentHeight, payload);
                    rankCount += 1;
                }
            }

            // Called once after all rows are added, so the content is sized from the full row
            // list.
            renderController.InitContentSizeAndPosition();
        }

        private void CreatePlayerItem(LeaderboardItemUI uiItem, LeaderboardPlayerItemData data, int index, LeaderboardType leaderboardType)
        {
            // Self is detected by comparing against the current profile's player ID. This decides
            // whether the social name comes from the signed-in user or from the friend list.
            bool isSelfPlayer = data.PlayerId == CurrentPlayer.Profile.PlayerId;

            if (this.showFacebookName)
            {
                SocialMediaUser socialMediaUser = null;
                if (socialPlatform != null)
                {
                    if (isSelfPlayer)
                    {
                        socialMediaUser = socialPlatform.GetUser();
                    }
                    else
                    {
                        socialMediaUser = socialPlatform.GetFriend(data.FacebookId);
                    }
                }
                // A null social name is passed when there is no platform or no matching user.
                uiItem.SetPlayerName(data.PlayerName, socialMediaUser?.Name);
            }
            else
            {
                uiItem.SetPlayerName(data.PlayerName);
            }

            uiItem.Init(data, leaderboardType, index);
        }

        private void CreateClanItem(LeaderboardItemUI uiItem, LeaderboardClanItemData data, int index, LeaderboardType leaderboardType)
        {
            uiItem.Init(data, leaderboardType, index);
        }

        /// <summary>
        /// index receives the row's rank from the payload. With transitions on and an interval of
        /// 0.2, successive rows get delays of 0, 0.2, 0.4 and so on.
        /// </summary>
        public RectTransform CreateItem(BaseLeaderboardItemData data, LeaderboardType leaderboardType, int index)
        {
            LeaderboardItemUI uiItem;

            uiItem = MonoSingleton<PoolManager>.Instance.RentObject(itemPoolName, content) as LeaderboardItemUI;

            if (data.DataType == LeaderboardDataType.Player)
            {
                CreatePlayerItem(uiItem, data as LeaderboardPlayerItemData, index, leaderboardType);
            }
            else
            {
                CreateClanItem(uiItem, data as LeaderboardClanItemData, index, leaderboardType);
            }

            if (ShouldDisplayTransition)
            {
                uiItem.FadeInWithDelay(fadeInDelay);
                fadeInDelay += transitionDelayInterval;
            }

            return uiItem.GetComponent<RectTransform>();
        }

        public void SetShouldDisplayTransition(bool display)
        {
            ShouldDisplayTransition = display;
        }

        public void RemoveItem(RectTransform itemUI)
        {
            MonoSingleton<PoolManager>.Instance.ReturnObject(itemUI.GetComponent<PoolObject>());
        }

        public void Clear()
        {
            fadeInDelay = 0f;
            renderController.Clear();
            // A normalized vertical position of 1 scrolls the list back to the top.
            gameObject.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1f;
        }

        private void Awake()
        {
            // The pool is looked up by name and created only if it does not already exist.
            MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(itemPoolName, itemPrefab, poolOption);
            scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
            socialPlatform = Singleton<PlatformManager>.Instance.GetDefault();
        }

        private void OnScrollValueChanged(Vector2 arg0)
        {
            // Any scroll movement turns transitions off until SetShouldDisplayTransition(true) is
            // called again, so rows revealed by scrolling appear at once.
            fadeInDelay = 0f;
            ShouldDisplayTransition = false;
        }

        private void OnDestroy()
        {
            // The pool is destroyed only while a PoolManager instance still exists.
            if (MonoSingleton<PoolManager>.HasInstance)
                MonoSingleton<PoolManager>.Instance.DestroyPool(itemPoolName);
        }
    }
}
