/*
 * Shows the player's soft currency on a button and opens the bank shop when it is tapped. Start
 * fills the label and subscribes to user data changes, each change re-reads the profile balance,
 * and OnDestroy unsubscribes while a current player still exists.
 */
using TaltaTix.Hope.PlayerManagement;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class SoftCurrencyButton : HopeButton
    {
        [SerializeField] private Text buttonText;

        protected override void Start()
        {
            CurrentPlayer.Data.UserDataChanged += OnUserDataChanged;
            
            // The "#,##0" format groups thousands and always shows at least one digit, so 1234567
            // becomes "1,234,567" and 0 becomes "0".
            buttonText.text = CurrentPlayer.Profile.SoftCurrency.ToString("#,##0");
        }
        
        protected override void OnClicked()
        {
            HopeDialogHelper.ShowBankShop();
        }

        private void OnUserDataChanged()
        {
            OnSoftCurrencyChanged(CurrentPlayer.Profile.SoftCurrency);
        }

        private void OnSoftCurrencyChanged(long amount)
        {
            buttonText.text = amount.ToString("#,##0");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // When no current player exists at teardown, its data is not touched.
            if (CurrentPlayer.Exists)
            {
                CurrentPlayer.Data.UserDataChanged -= OnUserDataChanged;
            }
        }
    }
}
