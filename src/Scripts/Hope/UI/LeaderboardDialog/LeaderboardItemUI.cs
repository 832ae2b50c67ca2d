/*
 * Draws one pooled leaderboard row, either a player entry or a clan entry. Each Init overload
 * turns on its own content block and hides the other one. It then fills rank, score, icons and
 * highlight backgrounds, choosing between PVP and tournament visuals by the tab type. The player
 * Init stores its data for the profile button. FadeInWithDelay hides the row and reveals it after
 * a delay through a coroutine on a global runner, and OnReturned and OnDestroy stop that
 * coroutine.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Leaderboard;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Utilities;
using TaltaTix.Pooling;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Leaderboard
{
    public class LeaderboardItemUI : PoolObject
    {
        /// <summary>
        /// Shown in place of the second name when SetPlayerName gets a null value for it.
        /// </summary>
        [SerializeField] private string facebookDefaultName;

        [SerializeField] [NotNull] private Image selectedBG;
        [SerializeField] [NotNull] private Image firstPlaceBG;
        [SerializeField] [NotNull] private Animator animator;

        [Header("Player Content")]
        [SerializeField] [NotNull] private GameObject playerContent;
        [SerializeField] [NotNull] private Image rankOrderIcon;
        [SerializeField] [NotNull] private Image rankIcon;
        [SerializeField] [NotNull] private Text rankOrderText;
        [SerializeField] [NotNull] private Text playerLevel;
        [SerializeField] [NotNull] private Text playerName;
        [SerializeField] [NotNull] private Text pvpScore;
        [SerializeField] [NotNull] private Text pvpScoreHeaderText;
        [SerializeField] [NotNull] private Text facebookName;
        [SerializeField] [NotNull] private Text facebookPlayerName;
        [SerializeField] [NotNull] private LeaderboardItemPvpProgress rankProgess;
        [SerializeField] [NotNull] private GameObject playerPVPIcon;
        [SerializeField] [NotNull] private GameObject playerTournamentIcon;
        [SerializeField] [NotNull] private HopeButton profileButton;
        [SerializeField] [NotNull] private GameObject facebookNameLabel;

        [Header("Clan Content")]
        [SerializeField] [NotNull] private GameObject clanContent;
        [SerializeField] [NotNull] private PrefabPlaceholder clanBadgePrefabPlaceHolder;
        [SerializeField] [NotNull] private Text clanNameText;
        [SerializeField] [NotNull] private Image clanRankIcon;
        [SerializeField] [NotNull] private Text clanRankText;
        [SerializeField] [NotNull] private RectTransform clanBadgeContainer;
        [SerializeField] [NotNull] private Text clanScoreHeaderText;
        [SerializeField] [NotNull] private Text clanScoreText;
        [SerializeField] [NotNull] private Text memberCountText;
        [SerializeField] [NotNull] private Text memberTitleText;
        [SerializeField] [NotNull] private GameObject pvpClanIcon;
        [SerializeField] [NotNull] private GameObject tournamentClanIcon;

        [SerializeField] [NotNull] private RankRowUIConfig rankRowConfig;
        /// <summary>
        /// Animator trigger that is fired once the delayed reveal ends.
        /// </summary>
        [SerializeField] private string fadeInAnimationTrigger = "FadeIn";

        /// <summary>
        /// Set by the player Init and read by ShowProfile. The clan Init leaves it unchanged.
        /// </summary>
        private LeaderboardPlayerItemData playerItemData;
        private LeaderboardClanItemData clanItemData;
        /// <summary>
        /// Handle to the coroutine running on GlobalCoroutineStarter, kept so it can be stopped
        /// from outside the routine.
        /// </summary>
        private Coroutine fadeInWithDelayCoroutine;

        public void Init(LeaderboardPlayerItemData data, LeaderboardType leaderboardType, int rank)
        {
            playerContent.SetActive(true);
            clanContent.SetActive(false);

            playerItemData = data;

            SetPlayerRank(rank);
            SetPlayerLevel(playerItemData.PlayerLevel);
            SetPlayerScoreInfo(data, leaderboardType);
            SetPVPScoreHeaderText(leaderboardType);

            // Highlights the row whose PlayerId matches the signed-in player's profile.
            DisplaySelectedBackground(data.PlayerId == PlayerManagement.CurrentPlayer.Profile.PlayerId);
            DisplayFirstPlaceBackground(rank == 1);
        }

        public void Init(LeaderboardClanItemData data, LeaderboardType leaderboardType, int rank)
        {
            playerContent.SetActive(false);
            clanContent.SetActive(true);

            clanItemData = data;

            CreateClanBadge(data.ClanBadge);
            SetClanName(data.ClanName);
            SetClanMemberCount(data.MemberCount);
            SetClanRank(rank);
            SetClanScoreInfo(data, leaderboardType);
            SetMemberHeaderText();

            // The null check on PlayerClan stops a player with no clan from reading Data. In that
            // case no clan row is highlighted.
            DisplaySelectedBackground(Singleton<ClanSystem>.Instance.PlayerClan != null && Singleton<ClanSystem>.Instance.PlayerClan.Data.ID == data.ClanID);
            DisplayFirstPlaceBackground(rank == 1);
        }

        /// <summary>
        /// Plain-name layout: hides facebookNameLabel and shows the single playerName text.
        /// </summary>
        public void SetPlayerName(string name)
        {
            facebookNameLabel.SetActive(false);
            playerName.gameObject.SetActive(true);
            playerName.text = name;            
        }

        /// <summary>
        /// Two-name layout: shows facebookNameLabel with the name and the second value. A null
        /// second value is replaced by facebookDefaultName.
        /// </summary>
        public void SetPlayerName(string name, string facebook)
        {
            facebookNameLabel.SetActive(true);
            playerName.gameObject.SetActive(false);
            facebookPlayerName.text = name;
            facebookName.text = facebook != null ? facebook : facebookDefaultName;
        }

        /// <summary>
        /// Runs on the global starter instead of this component, because the routine deactivates
        /// this GameObject. A coroutine owned by an inactive object would stop there.
        /// </summary>
        public void FadeInWithDelay(float delay)
        {
            fadeInWithDelayCoroutine = GlobalCoroutineStarter.Instance.StartCoroutine(FadeInWithDelayRoutine(delay));
        }

        /// <summary>
        /// A pooled row can be returned while its fade is still waiting. Stopping it here keeps the
        /// routine from reactivating a row that is back in the pool.
        /// </summary>
        public override void OnReturned()
        {
            base.OnReturned();
            StopFadeInCoroutine();
        }

        private void SetMemberHeaderText()
        {
            memberTitleText.text = LocalizationKeyExtension.Get("leaderboard/content-type/clan-member", null, true);
        }

        /// <summary>
        /// PVP rows get the score title. Every other tab gets the clan-scores title.
        /// </summary>
        private void SetPVPScoreHeaderText(LeaderboardType leaderboardType)
        {
            pvpScoreHeaderText.text = leaderboardType.TabType == LeaderboardTabType.PVP ? 
                LocalizationKeyExtension.Get("social/friends-list-item/score-title", null, true) : LocalizationKeyExtension.Get("leaderboard/content-type/clan-scores", null, true);
        }

        private void CreateClanBadge(ClanBadgeData badgeData)
        {
            var clanBadge = clanBadgePrefabPlaceHolder.Instantiate<ClanBadge>();
            // Stretches the new badge to fill its placeholder parent.
            clanBadge.GetComponent<RectTransform>().SetStretchToParent();
            clanBadge.SetData(badgeData);
        }

        private void SetClanName(string clanName)
        {
            clanNameText.text = clanName;
        }

        private void SetClanMemberCount(int currentMembers)
        {
            // The maximum comes from the game config. For example, 12 members with a maximum of 30
            // shows "12/30".
            int maxMembers = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.MaxPlayerInClan;
            memberCountText.text = $"{currentMembers}/{maxMembers}";
        }

        private void SetClanScoreInfo(LeaderboardClanItemData data, LeaderboardType leaderboardType)
        {
            SetClanScoreHeaderText(leaderboardType);
            SetClanIcon(leaderboardType);
            SetClanStrength(data, leaderboardType);
        }

        private void SetClanScoreHeaderText(LeaderboardType leaderboardType)
        {
            clanScoreHeaderText.text = leaderboardType.TabType == LeaderboardTabType.PVP ?
                LocalizationKeyExtension.Get("leaderboard/content-type/clan-strength", null, true) : LocalizationKeyExtension.Get("leaderboard/content-type/clan-scores", null, true);
        }

        private void SetClanStrength(LeaderboardClanItemData data, LeaderboardType leaderboardType)
        {
            // PVP shows the clan's current strength, and other tabs show its seasonal total. Both
            // are nullable, and a null value prints as an empty string.
            int? clanStrength = leaderboardType.TabType == LeaderboardTabType.PVP ? data.CurrentClanStrength : data.CurrentSeasonalClanTotalScore;

            clanScoreText.text = clanStrength.ToString();
        }

        private void SetClanIcon(LeaderboardType leaderboardType)
        {
            if (leaderboardType.TabType == LeaderboardTabType.PVP)
            {
                pvpClanIcon.SetActive(true);
                tournamentClanIcon.SetActive(false);
            }
            else
            {
                pvpClanIcon.SetActive(false);
                tournamentClanIcon.SetActive(true);
            }
        }

        private void SetProgress(int index, int lastIndex)
        {
            bool to_show = index != lastIndex;
            rankProgess.gameObject.SetActive(to_show);

            if (to_show)
                rankProgess.SetPvpRaiting(index, lastIndex);
        }

        private void DisplaySelectedBackground(bool isOn)
        {
            selectedBG.gameObject.SetActive(isOn);
        }

        private void DisplayFirstPlaceBackground(bool isOn)
        {
            firstPlaceBG.gameObject.SetActive(isOn);
        }

        private void SetPlayerRank(int rank)
        {
            // Ranks of 3 or below take a sprite from rankRowConfig and hide the number. Rank 2
            // shows its icon, while rank 7 shows the text "7".
            bool isTopThree = rank <= 3;

            if (isTopThree)
            {
                var spriteData = rankRowConfig.GetRowBackgroundByRank(rank);
                rankOrderIcon.sprite = spriteData.orderSprite;
            }
            else
            {
                rankOrderText.text = rank.ToString();
            }

            // Only one of text or icon is enabled, so a reused row never shows both.
            rankOrderText.enabled = !isTopThree;
            rankOrderIcon.enabled = isTopThree;
        }

        private void SetClanRank(int rank)
        {
            // Same split as SetPlayerRank, but for the clan rank text and icon.
            bool isTopThree = rank <= 3;

            if (isTopThree)
            {
                var spriteData = rankRowConfig.GetRowBackgroundByRank(rank);
                clanRankIcon.sprite = spriteData.orderSprite;
            }
            else
            {
                clanRankText.text = rank.ToString();
            }

            clanRankText.enabled = !isTopThree;
            clanRankIcon.enabled = isTopThree;
        }

        private void Awake()
        {
            // Subscribed once per instance, because pooled rows are reused without running Awake
            // again.
            profileButton.ButtonClicked += ShowProfile;
        }

        private void SetPlayerLevel(int level)
        {
            playerLevel.text = level.ToString();
        }

        private void SetPlayerScoreInfo(LeaderboardPlayerItemData data, LeaderboardType leaderboardType)
        {
            // Calls Value on PvpRating, so a player row needs a rating or this throws. The rank
            // icon always follows the rating, even on tournament tabs.
            PVPRank rank = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByRating(data.PvpRating.Value);
            rankIcon.sprite = rank.GetRankSprite();

            // A PVP tab shows the rating, and any other tab shows the seasonal total score.
            pvpScore.text = leaderboardType.TabType == LeaderboardTabType.PVP ? data.PvpRating.ToString() : data.CurrentSeasonalTotalScore.ToString();
            SetPlayerScoreIcon(leaderboardType);
        }

        private void SetPlayerScoreIcon(LeaderboardType leaderboardType)
        {
            if (leaderboardType.TabType == LeaderboardTabType.PVP)
            {
                playerPVPIcon.SetActive(true);
                playerTournamentIcon.SetActive(false);
            }
            else
            {
                playerPVPIcon.SetActive(false);
                playerTournamentIcon.SetActive(true);
            }
        }

        private void ShowProfile()
        {
            // Opens the profile of the player from the last player Init through the dialog
            // factory.
            PlayerProfileDialog profileDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<PlayerProfileDialog>();
            profileDialog.SetPlayer(playerItemData.PlayerId);
            MonoSingleton<DialogManager>.Instance.ShowDialog(profileDialog);
        }

        private IEnumerator FadeInWithDelayRoutine(float delay)
        {
            // Hides the row while the delay runs, so it appears only when the animation starts.
            gameObject.SetActive(false);

            yield return new WaitForSeconds(delay);

            gameObject.SetActive(true);
            animator.SetTrigger(fadeInAnimationTrigger);

            // Clears the stored handle once the routine has finished its work.
            GlobalCoroutineStarter.Instance.StopCoroutine(fadeInWithDelayCoroutine);
            fadeInWithDelayCoroutine = null;
        }

        private void StopFadeInCoroutine()
        {
            if(fadeInWithDelayCoroutine != null)
            {
                GlobalCoroutineStarter.Instance.StopCoroutine(fadeInWithDelayCoroutine);
            }
        }

        private void OnDestroy()
        {
            StopFadeInCoroutine();
        }
    }
}
