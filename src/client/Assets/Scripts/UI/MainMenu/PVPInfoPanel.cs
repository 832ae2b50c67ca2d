/*
 * Shows the player's PVP rating and the matching rank icon, and opens the rank info dialog when
 * the panel button is clicked. Values are read once in Awake and are not refreshed here
 * afterwards.
 */
using System;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Rank;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class PVPInfoPanel : MonoBehaviour
    {
        [SerializeField]
        private Image rankIcon = null;

        [SerializeField]
        private Text rating = null;

        [SerializeField]
        private HopeButton rankPanelButton = null;
        
        private void Awake()
        {
            long ratingValue = CurrentPlayer.Data.User.PVPRating;
            // "N0" adds group separators and no decimals, so 12345 shows as "12,345" under an
            // English culture.
            rating.text = ratingValue.ToString("N0");

            // The rank is chosen from the same rating value that is displayed, so text and icon
            // agree.
            PVPRank pvpRankData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByRating(ratingValue);
            rankIcon.sprite = pvpRankData.GetRankSprite();
            
            rankPanelButton.ButtonClicked += ShowRankInfoDialog;
        }
        
        //Action
        private void ShowRankInfoDialog()
        {
            // Each click creates a new rank info dialog through the factory.
            PVPRankInfoDialog pvpRankInfoDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<PVPRankInfoDialog>();
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(pvpRankInfoDialog);
        }
    }
}
