/*
 * Lists the player's cards so one can be chosen for a donation request. Init wires the close
 * button and the header. The card panel is laid out only on the first activation, and a card click
 * opens the confirmation dialog for that card. When a request is confirmed there, the
 * confirmation's callback closes this dialog as well, so neither dialog stays open.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.UI.CardManagement;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public class DonationRequestCardSelectionDialog : BaseDialog
    {
        [SerializeField] private float cardRowHeight;
        [SerializeField] [NotNull] private AllPlayerCardsPanel allPlayerCardsPanel;
        [SerializeField] [NotNull] private CardRenderController cardRenderController;
        [SerializeField] [NotNull] private CanvasGroup contentCanvas;
        [SerializeField] [NotNull] private Text headerText;
        [SerializeField] [NotNull] private HopeButton closeButton;

        private bool isLayoutInitialized = false;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        public void Init()
        {
            closeButton.ButtonClicked += Close;
            closeButton.SetTargetSound(SoundIDs.CancelButton);

            SetHeaderText("clans/donation-request-card-selection-dialog/header-message".Get());
        }

        protected override void OnActive()
        {
            base.OnActive();

            // Guarded so the panel's click handler and rows are added only once, even if the
            // dialog is activated again.
            if (!isLayoutInitialized)
            {
                InitCardRenderLayout();
                isLayoutInitialized = true;
            }
        }

        private void SetHeaderText(string text)
        {
            headerText.text = text;
        }

        private void OnCardClicked(CardHolder cardHolder)
        {
            Debug.Assert(cardHolder.PlayerCard != null, "PlayerCard should not be null");

            DonationRequestCardConfirmationDialog confirmationDialog =
                  MonoSingleton<DialogManager>.Instance.Factory.Create<DonationRequestCardConfirmationDialog>();

            confirmationDialog.Init(cardHolder.PlayerCard, () =>
            {
                // Runs only on the confirmation's OK path; cancelling the confirmation leaves this
                // dialog open.
                Close();
            });

            MonoSingleton<DialogManager>.Instance.ShowDialog(confirmationDialog);
        }

        private void InitCardRenderLayout()
        {
            allPlayerCardsPanel.Init(false);
            allPlayerCardsPanel.CardClicked += OnCardClicked;

            cardRenderController.AddCardPanel(allPlayerCardsPanel, cardRowHeight);
            cardRenderController.InitContentSizeAndPosition();

            // The content is set fully opaque only after the rows have been sized and positioned.
            contentCanvas.alpha = 1;
        }
    }
}
