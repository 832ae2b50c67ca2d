/*
 * Modal popup showing the hard and soft currency a claimed achievement awarded; the close button
 * plays the popup-close sound and closes the dialog.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.AchievementsManagement
{
    public class AchievementRewardDialog : ModalDialog
    {
        [SerializeField] private Text hardCurrency;
        [SerializeField] private Text softCurrency;
        [SerializeField] private HopeButton closeButton;

        public void SetData(UserAuthentication.PlayerAchievement data)
        {
            var gameData = data.GetAchievementGameData();

            hardCurrency.text = gameData.HardCurrencyReward.ToString();
            softCurrency.text = gameData.SoftCurrencyReward.ToString();
        }

        private void Awake()
        {
            closeButton.SetTargetSound(SoundIDs.PopupClose);
            closeButton.ButtonClicked += Close;
        }
    }
}
