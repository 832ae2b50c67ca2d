/*
 * Holds the widgets of one intro banner panel: name, level and PVP rating texts, the rank icon and
 * the clan badge panel. They are exposed through read-only properties so IntroductionDialog can
 * write to them without reassigning the references.
 */
using TaltaTix.Hope.UI.Clans;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.Introduction
{
    public class IntroductionDialogPlayerPanel : MonoBehaviour
    {
        [SerializeField] private Text playerName;
        public Text PlayerName => playerName;

        [SerializeField] private Text levelValue;
        public Text LevelValue => levelValue;

        [SerializeField] private Text pvpRatingValue;
        public Text PvpRatingValue => pvpRatingValue;

        [SerializeField] private Image rankIcon;
        public Image RankIcon => rankIcon;

        [SerializeField] private ClanBadgePanel clanPanel;
        public ClanBadgePanel ClanPanel => clanPanel;
    }
}
