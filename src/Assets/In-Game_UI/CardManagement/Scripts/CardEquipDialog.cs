/*
 * Lets the player put the card from an open CardInfoDialog into the preset being edited. Init
 * wires up the preset panel's events and asks the info dialog to add the card right away. Once
 * this dialog becomes active, the panel enters replacement selection, and the first card clicked
 * is swapped out through CardInfoDialog.ReplaceCardInPreset. Any PresetUpdated from the panel
 * closes this dialog.
 */
namespace TaltaTix.Hope.UI.CardManagement
{
    using TaltaTix.Dialog;
    using TaltaTix.Hope.CardManagement;
    using TaltaTix.Hope.Sound;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.UI.CardManagement;
    using TaltaTix.Utilities.Inspector;
    using UnityEngine;
    using UnityEngine.UI;

    public class CardEquipDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private Text instructionText;

        [SerializeField]
        [NotNull]
        private CardPresetPanel cardPresetPanel;

        private int editingPresetID;
        private CardInfoDialog cardInfoDialog;
        private bool isReplacing;

        public override DialogLayer GetDialogLayer
        {
            get { return DialogLayer.Normal; }
        }

        public void Init(CardInfoDialog dialog, int editingPresetID)
        {
            this.cardInfoDialog = dialog;
            this.editingPresetID = editingPresetID;
            this.cardPresetPanel.SetPreset(editingPresetID);
            // This is subscribed before AddCardToPreset, so if that add raises the panel's
            // PresetUpdated, this dialog closes at once instead of waiting for a replacement pick.
            this.cardPresetPanel.PresetUpdated += this.OnPresetUpdated;

            dialog.AddCardToPreset();

            this.cardPresetPanel.CardClicked += this.OnCardClicked;
            this.cardPresetPanel.SetCardClickSound(SoundIDs.ReplacingCard);
            this.SetInstructionText("inventory/card-equip-dialog/instructions".Get());
        }

        public CardPresetPanel GetCardPresetPanel()
        {
            return this.cardPresetPanel;
        }

        protected override void OnActive()
        {
            base.OnActive();
            // Selection mode and the isReplacing flag are switched on together, so clicks only
            // count while the panel is showing replacement selection.
            this.cardPresetPanel.StartCardReplacementSelection();
            this.isReplacing = true;
        }

        private void OnPresetUpdated(CardPreset preset)
        {
            this.Close();
        }

        private void OnCardClicked(CardHolder cardHolder)
        {
            // Only the first click after activation is acted on, because ReplaceCard clears
            // isReplacing; later clicks do nothing until OnActive runs again.
            if (this.isReplacing)
            {
                this.ReplaceCard(cardHolder.PlayerCard);
            }
        }

        private void ReplaceCard(PlayerCard playerCard)
        {
            this.isReplacing = false;
            this.cardInfoDialog.ReplaceCardInPreset(playerCard);
            this.cardPresetPanel.StopCardReplacementSelection();
        }

        private void SetInstructionText(string text)
        {
            this.instructionText.text = text;
        }
    }
}
