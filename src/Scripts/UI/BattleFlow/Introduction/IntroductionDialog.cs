/*
 * Fills the intro banner for one side of a battle. ShowPlayerInfo and ShowOpponentInfo both pass
 * their own panel to PopulatePanel. PopulatePanel copies the name, level, PVP rating and rank
 * sprite from the battle data's Player, makes the filled panel the only visible one, and plays the
 * banner transition sound once. As a result, calling the two Show methods in turn swaps which
 * panel is shown.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Sound.Enum;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.Introduction
{
    public class IntroductionDialog : BaseDialog
    {
        [SerializeField] private IntroductionDialogPlayerPanel playerPanel;
        [SerializeField] private IntroductionDialogPlayerPanel opponentPanel;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        public void ShowPlayerInfo(PlayerBattleData battleData)
        {
            PopulatePanel(playerPanel, battleData);
        }

        public void ShowOpponentInfo(PlayerBattleData battleData)
        {
            PopulatePanel(opponentPanel, battleData);
        }

        private void PopulatePanel(IntroductionDialogPlayerPanel panel, PlayerBattleData battleData)
        {
            var player = battleData.Player;
            panel.PlayerName.text = player.Name;
            panel.LevelValue.text = player.Level.ToString();
            panel.PvpRatingValue.text = player.PVPRating.ToString();
            panel.RankIcon.sprite = player.GetPVPRank().GetRankSprite();
            // Clan info can be null; in that case the badge panel is hidden instead of filled, so
            // stale clan data from an earlier call is not shown.
            var isClanDataAvailable = battleData.ClanInfo != null;
            if(isClanDataAvailable)
            {
                panel.ClanPanel.SetData(battleData.ClanInfo);
            }
            panel.ClanPanel.gameObject.SetActive(isClanDataAvailable);

            // After this call, exactly one of the two panels is active.
            playerPanel.gameObject.SetActive(panel == playerPanel);
            opponentPanel.gameObject.SetActive(panel == opponentPanel);
            Singleton<SoundManager>.Instance.Play(SoundIDs.BannerTransition.Path, isLoop: false);
        }
    }
}
