/*
 * Fills one row of a clan tournament member table. Name, level, battles played and score are shown
 * as plain numbers. The background and rank marker come from the inherited rank setup, and a PvP
 * rank icon is chosen from the member's rating.
 */
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using UnityEngine;
using TaltaTix.Hope;
using TaltaTix.Localization;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Sound;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentPlayerScoreRowItem : BaseRankRowItem
    {
        [SerializeField] [NotNull] private Text levelText;
        [SerializeField] [NotNull] private Text playerNameText;
        [SerializeField] [NotNull] private Text battlePlayedText;
        [SerializeField] [NotNull] private Text tournamentScoreText;
        [SerializeField] [NotNull] private Image pvpRankIcon;

        public void Init(ClanMemberContributeData data, int tournamentRank)
        {
            playerNameText.text = data.PlayerName;
            levelText.text = data.PlayerLevel.ToString();
            battlePlayedText.text = data.TotalBattlePlayed.ToString();
            tournamentScoreText.text = data.TournamentScore.ToString();

            // The base helper picks the row background and shows either a rank sprite or the rank
            // number.
            SetupByRank(tournamentRank);

            //PVP
            var pvpRank = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByRating(data.PVPRating);
            // The rank is looked up from game data by rating, so the icon follows the member's
            // current rating value.
            pvpRankIcon.sprite = pvpRank.GetRankSprite();
        }
    }
}
