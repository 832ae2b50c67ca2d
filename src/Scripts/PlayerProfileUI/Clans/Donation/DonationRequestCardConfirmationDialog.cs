/*
 * Asks the player to confirm requesting donations of one chosen card. Init shows the card in a
 * card holder, sets the header, message and card name, and wires the two buttons with their
 * sounds. OK sends the request through the clan donation manager. When the server replies, the
 * dialog closes and runs the callback given to Init, so the caller can close its own dialog too.
 * Cancel just closes.
 */
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public class DonationRequestCardConfirmationDialog : BaseDialog
    {
        private PlayerCard card;

        [SerializeField] [NotNull] private Text headerText = null;
        [SerializeField] [NotNull] private Text messageText = null;
        [SerializeField] [NotNull] private Text cardNameText = null;
        [SerializeField] [NotNull] private HopeButton cancelButton = null;
        [SerializeField] [NotNull] private HopeButton okButton = null;
        [SerializeField] [NotNull] private PrefabPlaceholder prefabPlaceHolder = null;

        private Action closeCallback;
        /// <summary>
        /// Set when OK sends the request; it blocks Cancel and further OK presses until the reply
        /// closes the dialog.
        /// </summary>
        private bool isBusy;
        private CardHolder cardHolder;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        public void Init(PlayerCard card, Action closeCallback)
        {
            this.card = card;
            this.closeCallback = closeCallback;

            cardHolder = prefabPlaceHolder.Instantiate<CardHolder>();
            cardHolder.SetCard(card, false);
            cardHolder.SetCardState(CardHolder.CardHolderStates.Normal);

            okButton.ButtonClicked += OnOKButtonClicked;
            cancelButton.ButtonClicked += OnCancelButtonClicked;
            cancelButton.SetTargetSound(SoundIDs.CancelButton);
            okButton.SetTargetSound(SoundIDs.Confirm);

            SetCardNameDisplay(card);
            SetHeaderText("clans/donation-request-card-confirmation-dialog/header-message".Get());
            SetMessageText("clans/donation-request-card-confirmation-dialog/message".Get());
        }

        private void SetHeaderText(string text)
        {
            headerText.text = text;
        }

        private void SetMessageText(string text)
        {
            messageText.text = text;
        }

        private void SetCardNameDisplay(PlayerCard card)
        {
            // The shown name comes from the card's rarity, rendered in that rarity's colour.
            cardNameText.text = card.GetItemRarity().GetNameWithColor();
        }

        private void OnCancelButtonClicked()
        {
            if (isBusy)
            {
                return;
            }

            Close();
        }

        private void OnOKButtonClicked()
        {
            if (isBusy)
            {
                return;
            }

            isBusy = true;

            // The dialog closes with the callback whatever the result value is.
            Singleton<ClanSystem>.Instance.PlayerClan.DonationManager.Request(card, (result) =>
            {
                CloseWithCallback(closeCallback);
            });
        }
    }
}
