/*
 * A button whose press creates the card-selection dialog for a new donation request, initializes
 * it and shows it through the dialog manager.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public class DonationRequestButton : HopeButton
    {
        [SerializeField] private Text buttonText;

        private void SetButtonText(string text)
        {
            buttonText.text = text;
        }

        protected override void OnClicked()
        {
            DonationRequestCardSelectionDialog cardDonationDialog =
                   MonoSingleton<DialogManager>.Instance.Factory.Create<DonationRequestCardSelectionDialog>();
            // Init runs before ShowDialog so the header and close button are wired when the dialog
            // appears.
            cardDonationDialog.Init();

            MonoSingleton<DialogManager>.Instance.ShowDialog(cardDonationDialog);
        }
    }
}
