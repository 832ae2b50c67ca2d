/*
 * Leaderboard row for one clan. Init stores the entry, applies the base class rank styling, and
 * sets badge and name. The score is set separately through SetScore. The badge is created from a
 * placeholder in Awake, and both the badge and the info button open the clan's dialog.
 */
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Leaderboard;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentClanLeaderboardRowItem : BaseRankRowItem
    {
        [SerializeField, NotNull] private Text clanNameText = null;
        [SerializeField, NotNull] private Text tournamentScoreText = null;
        [SerializeField, NotNull] private HopeButton infoButton = null;
        [SerializeField, NotNull] private LeaderboardItemPvpProgress rankProgess = null;
        [SerializeField, NotNull] private PrefabPlaceholder clanBadgePlaceholder = null;

        private ClanBadge clanBadge;
        private TournamentLeaderboardItem leaderboardItemData;

        /// <summary>
        /// Requires Awake to have run, because clanBadge is created there.
        /// </summary>
        public void Init(TournamentLeaderboardItem itemData)
        {
            this.leaderboardItemData = itemData;
            SetupByRank(leaderboardItemData.Rank);

            clanBadge.SetData(leaderboardItemData.ClanBadge);
            clanNameText.text = leaderboardItemData.ClanName;
        }

        public void SetScore(int score)
        {
            // Plain ToString, unlike the result row, which formats its score with "N0".
            tournamentScoreText.text = score.ToString();
        }

        private void Awake()
        {
            clanBadge = clanBadgePlaceholder.Instantiate<ClanBadge>();
            // Stretches the badge to fill the placeholder rectangle.
            clanBadge.GetComponent<RectTransform>().SetStretchToParent();
            clanBadge.ButtonClicked += ShowClanInfo;
            infoButton.ButtonClicked += ShowClanInfo;
        }

        private void ShowClanInfo()
        {
            // A click before Init would reach this check with no data to look up.
            Debug.Assert(leaderboardItemData != null, "Leaderboard item data should not be null");
            ClanDialog.Show(leaderboardItemData.ClanID);
        }
    }
}
