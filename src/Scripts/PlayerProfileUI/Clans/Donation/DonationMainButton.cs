/*
 * Drives the single action button on a clan donation request row. On another member's request it
 * donates one card per press; on the player's own request it opens the claim dialog. Init picks
 * the mode by comparing the requester with the current player, reads how many cards the player has
 * already given, and subscribes to the row's completed and expired events. After every change,
 * SetButtonDisplay recomputes text, interactability, sprite and text colour from the request data.
 * isBusy blocks a second donation while one is in flight.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Localization;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public class DonationMainButton : HopeButton
    {
        public enum DisplayState
        {
            Donate=0,
            Claim=1
        }
        /// <summary>
        /// Each Donate press sends exactly one card.
        /// </summary>
        private const int donateAmountPerClick = 1;

        [SerializeField] [NotNull] private Text buttonText;
        [SerializeField] [NotNull] private Image buttonImage;
        [SerializeField] [NotNull] private Sprite normalSprite;
        [SerializeField] [NotNull] private Sprite claimableSprite;
        [SerializeField] [NotNull] private Sprite disabledSprite;
        [SerializeField] private Color normalTextColor;
        [SerializeField] private Color claimableTextColor;
        [SerializeField] private Color disableTextColor;

        private DisplayState currentButtonDisplayState;
        private BaseDonationRequestElement requestElement;
        /// <summary>
        /// Cards the current player has given to this request; ValidateDonatedAmount keeps it in
        /// step with the request data.
        /// </summary>
        private int donatedAmount;
        private bool isPlayer;
        private bool isBusy;

        public void Init(BaseDonationRequestElement baseDonationRequestElement)
        {
            requestElement = baseDonationRequestElement;

            // Whether the requester is the current player decides the mode for the button's whole
            // lifetime.
            isPlayer = requestElement.Requester.Data.PlayerID == PlayerManagement.CurrentPlayer.Profile.PlayerId;
            currentButtonDisplayState = isPlayer ? DisplayState.Claim : DisplayState.Donate;

            requestElement.RequestCompleted += OnRequestCompleted;
            requestElement.RequestExpired += OnRequestExpired;
            donatedAmount = requestElement.Requester.Data.DonationRequest.GetReceivedCardAmount(PlayerManagement.CurrentPlayer.Profile.PlayerId);

            SetButtonDisplay();
        }

        private void OnRequestExpired(BaseDonationRequestElement element)
        {
            // Only the interactable flag changes here; the sprite and text colour keep their last
            // state.
            EnableButton(isPlayer);
        }

        private void OnRequestCompleted(BaseDonationRequestElement element)
        {
            // The requester can still press Claim, while other members' buttons become disabled,
            // and the visuals are switched to match.
            EnableButton(isPlayer);
            SetButtonActiveStatus(isPlayer);
        }

        protected override void OnClicked()
        {
            switch (currentButtonDisplayState)
            {
                case DisplayState.Claim:
                    HandleClaim();
                    break;
                case DisplayState.Donate:
                    HandleDonate();
                    break;
            }
        }
        private void HandleDonate()
        {
            // Presses during a pending donation are dropped; isBusy is cleared only in the Donate
            // callback.
            if (isBusy)
            {
                return;
            }

            isBusy = true;
            Debug.Assert(!isPlayer, "Something is wrong with ButtonDisplayState");
            Debug.Assert(requestElement is ClanMemberDonationRequestElement, "!!!Incorrect donation request element!!!");

            Singleton<ClanSystem>.Instance.PlayerClan.DonationManager.Donate(
                requestElement.Requester.Data.PlayerID,
                donateAmountPerClick,
                (result) =>
                {
                    // Only a successful result counts the card locally; the display refresh that
                    // follows also resyncs with the request data.
                    if (result)
                    {
                        donatedAmount++;
                    }

                    SetButtonDisplay();
                    isBusy = false;
                });
        }

        private void HandleClaim()
        {
            Debug.Assert(isPlayer, "Something is wrong with ButtonDisplayState");
            Debug.Assert(requestElement is PlayerDonationRequestElement, "!!!Incorrect donation request element!!!");

            DonationClaimDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<DonationClaimDialog>();
            // This callback runs when the claim dialog is closed with OK. The claim is sent only
            // then, under a loading overlay that is removed when the server answers, whatever the
            // result, after the player's row redraws.
            dialog.Init(requestElement.Requester.Data.DonationRequest.GameDataCardID, () => {
                LoadingOverlay.ShowLoading(true);
                Singleton<ClanSystem>.Instance.PlayerClan.DonationManager.Claim((result) =>
                {
                    ((PlayerDonationRequestElement)requestElement).Display();
                    LoadingOverlay.LoadingFinish();
                });
            });

            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }

        private void EnableButton(bool enable)
        {
            interactable = enable;
        }

        private void ValidateDonatedAmount()
        {
            // The request data is treated as the source of truth, so a local count that drifted is
            // replaced by its value.
            if (donatedAmount != requestElement.Requester.Data.DonationRequest.GetReceivedCardAmount(PlayerManagement.CurrentPlayer.Profile.PlayerId))
            {
                donatedAmount = requestElement.Requester.Data.DonationRequest.GetReceivedCardAmount(PlayerManagement.CurrentPlayer.Profile.PlayerId);
            }
        }

        private void SetButtonActiveStatus(bool isInteractable)
        {
            Sprite sprite = null;
            Color color = Color.white;

            // Interactability decides the look: the claimable sprite for an active Claim, the
            // normal sprite for an active Donate, and the disabled sprite and colour otherwise.
            if (isInteractable && currentButtonDisplayState == DisplayState.Claim)
            {
                sprite = claimableSprite;
                color = claimableTextColor;
            }
            else if (isInteractable  && currentButtonDisplayState == DisplayState.Donate)
            {
                sprite = normalSprite;
                color = normalTextColor;
            }
            else
            {
                sprite = disabledSprite;
                color = disableTextColor;
            }
            
            buttonImage.sprite = sprite;
            buttonText.color = color;
        }

        private void SetButtonDisplay()
        {
            ValidateDonatedAmount();
            // Starts disabled so each branch only has to enable the button when its conditions
            // hold.
            EnableButton(false);

            switch (currentButtonDisplayState)
            {
                case DisplayState.Claim:
                    SetButtonText("common/buttons/claim".Get());
                    EnableButton(requestElement.Requester.CanClaimCardRequest());
                    break;
                case DisplayState.Donate:
                    SetButtonText(donatedAmount);
                    // Donating needs daily allowance left, this request's per-player cap not yet
                    // reached, and enough copies of the card. E.g. with a cap of 3 and 2 already
                    // given, one more is allowed; after it the count is 3/3 and the button
                    // disables.
                    EnableButton(
                        HasEnoughRemainingDailyDonation() &&
                        CanDonate() &&
                        PlayerManagement.CurrentPlayer.CardManager.Inventory
                        .HaveEnoughCardForDonation(requestElement.Requester.Data.DonationRequest.GameDataCardID));
                    break;
            }

            // The visuals follow the interactable value just set, so the sprite and colour match
            // whether the button can be pressed.
            SetButtonActiveStatus(interactable);
        }

        private bool CanDonate()
        {
            return donatedAmount < Singleton<ClanSystem>.Instance.PlayerClan.DonationManager.CalculateMaximumDonateAmountPerRequest(requestElement.Requester.Data.DonationRequest);
        }

        private bool HasEnoughRemainingDailyDonation()
        {
            // Reads the current player's clan member; any remaining daily donation above zero
            // allows a donation.
            return Singleton<ClanSystem>.Instance.PlayerClan.GetCurrentPlayerClanMember().Data.RemainingDailyDonation > 0;
        }

        private void SetButtonText(string text)
        {
            buttonText.text = text;
        }

        private void SetButtonText(int amount)
        {
            // e.g. 2 given with a cap of 3 shows the localized donate label followed by "2/3".
            buttonText.text = string.Format("{0} {1}/{2}", "common/buttons/donate".Get(), amount, Singleton<ClanSystem>.Instance.PlayerClan.DonationManager.CalculateMaximumDonateAmountPerRequest(requestElement.Requester.Data.DonationRequest));
        }
    }
}
