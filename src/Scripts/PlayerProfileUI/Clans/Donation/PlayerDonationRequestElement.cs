/*
 * Shows the current player's own donation request slot in one of three panels: a countdown until a
 * request is allowed, an invitation to request, or the request in progress. Init must run before
 * Display; it binds to the player's clan member and re-evaluates the state whenever that member's
 * data changes. ValidateDonationState picks the state, and DisplayPanel hides all panels and shows
 * the matching one. Update ticks the countdown once a second and switches to the available panel
 * when it reaches zero. CleanUp removes the data-update subscription.
 */
using System;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public class PlayerDonationRequestElement : BaseDonationRequestElement
    {
        public enum RequestDonationState
        {
            NotAvailable = 0,
            Available=1,
            InProgress=2
        }

        [SerializeField] [NotNull] private Text waitingInfoText = null;
        [SerializeField] [NotNull] private Text waitingTimerText = null;
        [SerializeField] [NotNull] private Text requestAvailableText = null;

        [Header("Panels")]
        [SerializeField] [NotNull] private GameObject requestNotAvailablePanel = null;
        [SerializeField] [NotNull] private GameObject requestAvailablePanel = null;
        [SerializeField] [NotNull] private GameObject requestInProgressPanel = null;


        /// <summary>
        /// Hex colour without the leading '#'; e.g. "FF8800" makes SetWaitingInfoText produce
        /// "&lt;color=#FF8800&gt;text&lt;/color&gt;".
        /// </summary>
        [SerializeField] private string colorCodeWaitinTimeInfo;

        private RequestDonationState currentState;
        /// <summary>
        /// Set only when the not-available panel is shown; the countdown in Update runs while it is
        /// true.
        /// </summary>
        private bool shouldUpdate;
        /// <summary>
        /// Starts at 0, so the first Update after the countdown starts refreshes the timer at once,
        /// then once a second.
        /// </summary>
        private float timeToNextUpdate;
        private ClanMember playerClanMember;
        private bool isInitialized;

        public void Init()
        {
            playerClanMember = Singleton<ClanSystem>.Instance.PlayerClan.GetCurrentPlayerClanMember();
            Debug.Assert(playerClanMember != null, "Something is wrong on clan member data for current user");
            // The matching unsubscribe is in CleanUp.
            playerClanMember.ClanMemberDataUpdated += OnClanMemberDataUpdated;

            isInitialized = true;
        }

        public void Display()
        {
            Debug.Assert(isInitialized, "Init has to be called first");

            // The state is recomputed from the member's current data on every Display, so a claim
            // or a new request shows without a separate update.
            ValidateDonationState();
            DisplayPanel(currentState);
            SetActive(true);
        }

        public override void CleanUp()
        {
            base.CleanUp();
            if(playerClanMember != null)
            {
                playerClanMember.ClanMemberDataUpdated -= OnClanMemberDataUpdated;
            }
        }
        private void OnClanMemberDataUpdated()
        {
            ValidateDonationState();
            DisplayPanel(currentState);
        }

        private void ValidateDonationState()
        {
            currentState = RequestDonationState.NotAvailable;
            // An expired request still counts as in progress, so its panel stays up instead of a
            // new request being offered; only with neither does the choice fall to available or
            // not available.
            if (playerClanMember.HasRequestCardInProgress() || playerClanMember.HasExpiredCardDonationRequest())
            {
                currentState = RequestDonationState.InProgress;
            }
            else if (playerClanMember.CanRequestCardDonation())
            {
                currentState = RequestDonationState.Available;
            }
        }

        private void SetRequestAvailableText(string text)
        {
            requestAvailableText.text = text;
        }

        private void SetWaitingInfoText(string text)
        {
            waitingInfoText.text = $"<color=#{colorCodeWaitinTimeInfo}>{text}</color>";
        }

        private void SetWaitingTimeText(TimeSpan waitingTime)
        {
            waitingTimerText.text = TimeFormat.Format(waitingTime, TimeFormat.Component.Hour, TimeFormat.Component.Second);
        }

        private void DisplayPanel(RequestDonationState state)
        {
            // All three panels are hidden first so exactly one is visible after the switch.
            requestNotAvailablePanel.SetActive(false);
            requestInProgressPanel.SetActive(false);
            requestAvailablePanel.SetActive(false);

            switch (state)
            {
                case RequestDonationState.Available:
                    HandleDisplayRequestAvailableState();
                    break;
                case RequestDonationState.InProgress:
                    HandleDisplayRequestInProgress();
                    break;
                case RequestDonationState.NotAvailable:
                    HandleDisplayRequestNotAvailableState();
                    break;
            }
        }

        private void HandleDisplayRequestNotAvailableState()
        {
            requestNotAvailablePanel.SetActive(true);
            SetWaitingInfoText("clans/player-donation-request-element/request-not-available-message".Get());
            shouldUpdate = true;
        }

        private void HandleDisplayRequestAvailableState()
        {
            requestAvailablePanel.SetActive(true);
            SetRequestAvailableText(Singleton<LocalizationManager>.Instance.GetLocalizedString("clans/player-donation-request-element/request-available-message"));
        }

        private void HandleDisplayRequestInProgress()
        {
            requestInProgressPanel.SetActive(true);

            // Passes whether the request can be claimed to the base element's expiring-timer
            // handling.
            HideExpiringTimerText(playerClanMember.CanClaimCardRequest());

            PlayerCard card = PlayerManagement.CurrentPlayer.CardManager.Inventory.GetCard(playerClanMember.Data.DonationRequest.GameDataCardID);
            Debug.Assert(card != null, "Cannot find PlayerCard with this ID:" + playerClanMember.Data.DonationRequest.GameDataCardID);

            // Fills the base element with the player as requester, the requested card's game data
            // and the total cards received so far.
            Init(playerClanMember, card.GetGameData(), playerClanMember.Data.DonationRequest.GetTotalCardReceivedAmount());
        }

        protected override void Update()
        {
            base.Update();

            if (shouldUpdate)
            {
                timeToNextUpdate -= Time.deltaTime;
                if (timeToNextUpdate < 0)
                {
                    // Refresh interval of one second, the same rate DonationClaimDialog uses.
                    timeToNextUpdate = 1;
                    if(playerClanMember.GetRemainingTime().TotalSeconds > 0)
                    {
                        SetWaitingTimeText(playerClanMember.GetRemainingTime());
                    }
                    else
                    {
                        // At zero the countdown freezes. Because it only runs in the not-available
                        // state, the element then moves straight to the available panel without
                        // waiting for a data update.
                        SetWaitingTimeText(TimeSpan.Zero);
                        shouldUpdate = false;
                        Debug.Assert(currentState == RequestDonationState.NotAvailable, "Something is wrong with request donation state");

                        currentState = RequestDonationState.Available;
                        DisplayPanel(currentState);
                    }
                }
            }
        }
    }
}
