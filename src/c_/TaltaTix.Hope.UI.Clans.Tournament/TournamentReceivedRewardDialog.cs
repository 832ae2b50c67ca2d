/*
 * Shows the reward a player received at the end of a tournament round or of the whole tournament.
 * Each Init method sets the title, fills the reward drawer through SetReward and then shows or
 * hides the message line, so one of them must run before the dialog is displayed. For an MVP the
 * MVP icon is shown, and every soft-currency item in the drawer gets a fixed times-two multiplier
 * with a double-gold label.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentReceivedRewardDialog : BaseDialog
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text messageText;
        [SerializeField] private TournamentRewardDrawer rewardDrawer;
        [SerializeField] private Image mvpIcon;
        /// <summary>
        /// Fixed at 2 and applied here only to soft-currency items, separately from any multiplier
        /// carried by the tournament data.
        /// </summary>
        private const int mvpRewardMultiplier = 2;
        public override DialogLayer GetDialogLayer => DialogLayer.Normal;
        
        public void InitRoundEnded(bool isMvp, TournamentRewardData rewardData)
        {
            SetTitle(LocalizationKeyExtension.Get("tournament/received-reward-dialog/round-end-title"));
            SetReward(isMvp, rewardData);

            if (isMvp)
                ShowMessage(LocalizationKeyExtension.Get("tournament/received-reward-dialog/mvp-round-end-message"));
            else
                HideMessage();
        }

        public void InitTournamentEnded(bool isMvp, int totalRoundWin, TournamentRewardData rewardData)
        {
            SetTitle(LocalizationKeyExtension.Get("tournament/received-reward-dialog/tournament-end-title"));
            SetReward(isMvp, rewardData);
            // Unlike the round-end case, a non-MVP still gets a message: the win count fills the
            // localized format's single slot, so a clan with 4 round wins sees 4 in place of {0}.
            if (isMvp) 
                ShowMessage(LocalizationKeyExtension.Get("tournament/received-reward-dialog/mvp-tournament-end-message"));
            else 
                ShowMessage(string.Format(LocalizationKeyExtension.Get("tournament/received-reward-dialog/tournament-end-message"), totalRoundWin));
        }

        private void SetTitle(string title)
        {
            titleText.text = title;
        }

        private void HideMessage()
        {
            messageText.gameObject.SetActive(false);
        }

        private void ShowMessage(string message)
        {
            messageText.gameObject.SetActive(true);
            messageText.text = message;
        }

        private void SetReward(bool isMvp, TournamentRewardData rewardData)
        {
            mvpIcon.gameObject.SetActive(isMvp);
            rewardDrawer.Setup(rewardData.GetLootBoxAmount(), rewardData.SoftCurrency, rewardData.HardCurrency, false);

            if (isMvp)
            {
                // Runs after Setup, so it walks the items the drawer holds for the amounts just
                // passed; hard-currency and loot-box items are left without the multiplier.
                foreach (var rewardItem in rewardDrawer.GetAllRewardItems())
                {
                    if (rewardItem.IsCurrency && rewardItem.CurrencyID == CurrencyID.SoftCurrency) 
                        rewardItem.SetMultiply(mvpRewardMultiplier, LocalizationKeyExtension.Get("tournament/received-reward/double-gold-rewards"));
                }
            }
        }
    }
}
