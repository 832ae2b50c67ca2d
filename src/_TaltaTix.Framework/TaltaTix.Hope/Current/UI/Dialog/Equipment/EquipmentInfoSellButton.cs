/*
 * Sell button for one owned item. When canSell is true, a click asks for confirmation and shows
 * the soft-currency amount, taken from the item's level data: the enhanced sell value for enhanced
 * items, the normal one otherwise. Otherwise the click explains why selling is refused. A
 * confirmed sale shows a loading overlay, saves unsaved presets that involve the item, and calls
 * the equipment manager; the callback ends the overlay and then plays a currency sound or shows
 * the error.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Equipment
{
    public class EquipmentInfoSellButton : HopeButton
    {
        private PlayerEquipment equipment;
        private bool canSell;

        /// <summary>
        /// The info dialog computes canSell from CanDestroyed and passes it to both the enabled and
        /// the disabled variant, so a click on the disabled one takes the refusal branch.
        /// </summary>
        public void SetEquipment(PlayerEquipment equipment, bool canSell)
        {
            this.equipment = equipment;
            this.canSell = canSell;
        }

        protected override void OnClicked()
        {
            if (canSell)
            {
                CommonModalDialog dialog = HopeDialogHelper.ShowConfirmation("equipment-info/sell-confirm/title".Get(),
                    "equipment-info/sell-confirm/message".Get(),
                    SellEquipmentConfirmed);
                GameDataEquipmentLevel gameDataEquipmentLevel = equipment.GetEquipmentLevel();
                long currencyAmount = equipment.IsEnhanced ? gameDataEquipmentLevel.EnhancedSellValue : gameDataEquipmentLevel.SellValue;
                dialog.SetShowCurrency(currencyAmount, CurrencyID.SoftCurrency);
            }
            else
            {
                // Only two reasons are distinguished: a locked item gets the locked message, and
                // any other refusal is reported as the item being equipped.
                HopeDialogHelper.ShowMessage("equipment-info/sell-not-allowed/title".Get(),
                    equipment.IsLocked 
                        ? "equipment-info/sell-not-allowed/message-locked".Get() 
                        : "equipment-info/sell-not-allowed/message-equipped".Get());
            }
        }

        private void SellEquipmentConfirmed(bool isConfirmed)
        {
            if (isConfirmed)
            {
                LoadingOverlay.ShowLoading(true);

                // Presets with unsaved changes involving this item are saved before the sell
                // request is sent.
                if (CurrentPlayer.PresetManager.IsUnsaved(equipment))
                {
                    CurrentPlayer.PresetManager.SaveDirtyPresets(false);
                }

                CurrentPlayer.EquipmentManager.SellEquipment(equipment, SellEquipmentRequestDone);
            }
        }

        private void SellEquipmentRequestDone(bool success, string errorMessage)
        {
            // The overlay closes on both success and failure. A failure with an empty message
            // shows nothing else.
            LoadingOverlay.LoadingFinish();
            
            if (!success)
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    HopeDialogHelper.ShowMessage("common/misc/error", errorMessage);
                }
            }
            else
            {
                Singleton<TaltaTix.Sound.SoundManager>.Instance.Play(SoundIDs.GainSoftCurrency.Path);
            }
        }
    }
}
