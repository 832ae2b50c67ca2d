namespace TaltaTix.Hope.UI.CardManagement
{
    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.Analytics;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;
    using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

    /// <summary>
    /// Upgrade button for one card. It checks soft currency, sends the upgrade and reports the
    /// result back to the owning dialog.
    /// </summary>
    public class CardUpgradeButton : HopeButton
    {
        [SerializeField, NotNull]
        private Text buttonText;

        private PlayerCard playerCard;
        private CardUpgradeDialog cardUpgradeDialog;
        private long upgradeCost;

        public void Init(CardUpgradeDialog dialog, PlayerCard playerCard)
        {
            Debug.Assert(playerCard != null);
            Debug.Assert(dialog != null, "CardUpgradeDialog cannot be null");
            this.playerCard = playerCard;
            this.cardUpgradeDialog = dialog;
            // The cost is read once, here. It reflects the card's level at Init and only changes
            // when Init runs again.
            this.upgradeCost = this.playerCard.GetLevelByRarity().SoftCurrencyRequired;
            SetButtonText("common/misc/upgrade".Get());
        }

        protected override void OnClicked()
        {
            // Disabled at once so a second tap cannot send a second upgrade while this one is
            // pending. The callback and the not-enough-currency branch turn it back on.
            interactable = false;
            if (CurrentPlayer.Player.IsEnoughCurrency(this.upgradeCost, CurrencyID.SoftCurrency))
            {
                // Dirty presets are saved before the upgrade request goes out.
                CurrentPlayer.PresetManager.SaveDirtyPresets(true);

                Debug.Assert(
                    playerCard.HasEnoughCardToUpgrade(),
                    "Not enough card amount to upgrade");
                Debug.Assert(
                    !playerCard.IsMaximumLevel(),
                    "Card has max level");

                // The asserts above only report. This check decides whether the request is
                // actually sent.
                if(playerCard.IsUpgradable())
                {
                    LoadingOverlay.ShowLoading();
                    MonoSingleton<HopeAnalytics>.Instance.Inventory.PrepareCardUpgradeParams(playerCard);
                    
                    CurrentPlayer.CardManager.UpgradeCard(playerCard, (result,deltaXp) =>
                    {
                        // Loading is cleared and the button re-enabled whatever the result.
                        LoadingOverlay.LoadingFinish();
                        this.interactable = true;
                        // Delta XP must reach the dialog before the success popup is built,
                        // because the popup reads it from the dialog.
                        this.cardUpgradeDialog.SetNpcDeltaXp(deltaXp);
                        if (result)
                        {
                            this.cardUpgradeDialog.CreateUpgradeSuccessPopoup();
                            MonoSingleton<HopeAnalytics>.Instance.Inventory.LogCardUpgrade(playerCard);
                        }
                    });
                }
            }
            else
            {
                HopeDialogHelper.ShowCurrencyNotEnough(
                    AnalyticsEnum.PurchaseType.UpgradeCard,
                    this.playerCard.GameDataID,
                    this.upgradeCost,
                    CurrencyID.SoftCurrency);
                this.interactable = true;
            }
        }

        protected override void PlaySound()
        {
            this.SetTargetSound(Hope.Sound.SoundIDs.Confirm);
            base.PlaySound();
        }

        private void SetButtonText(string text)
        {
            buttonText.text = text;
        }
    }
}
