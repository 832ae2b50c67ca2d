using System;
using JetBrains.Annotations;
using TaltaTix.Hope.Clans.Donation.Requests;
using TaltaTix.Hope.NotificationManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Donation
{
    /// <summary>
    /// Represents donation manager 
    /// </summary>
    public class DonationManager : IChatMessageListener
    {
        /// <summary>
        /// Raised with the member found by the chat event's ID. Where assertions are off, that
        /// member can be null.
        /// </summary>
        public event Action<ClanMember> DonationRequestReceived;
        public event Action<ClanMember> CardDonationReceived;
        public event Action<ClanMember> ClaimDonationRequestReceived;
        
        private DonationRequestManager donationRequestManager;
        private Clan clan;

        public DonationManager(Clan clan)
        {
            this.clan = clan;
            // Subscribes to the three donation chat event types; this instance handles no others.
            clan.Chat.RegisterChatListener(this, 
                ChatEvent.Type.DonationReceived, 
                ChatEvent.Type.DonationRequest,
                ChatEvent.Type.CardClaim);
            donationRequestManager = new DonationRequestManager();
        }

        /// <summary>
        /// Calculates maximum amount allowed to Donate that can be donated per request
        /// </summary>
        /// <param name="request">Donation request to calculate maximum donate amount for</param>
        /// <returns>Maximum donate amount per request</returns>
        public int CalculateMaximumDonateAmountPerRequest(ClanDonationRequest request)
        {
            // max limit = number of request/2 rounded UP to nearest complete integer
            return (int) Math.Ceiling(request.CardRequestAmount / 2d);
        }
        
          /// <summary>
          /// Send request for CardDonation from clan members to clan
          /// </summary>
          /// <param name="playerCard">Card to be requested from clan</param>
          /// <param name="requestCallback">Response of request</param>
        public void Request(PlayerCard playerCard, Action<bool> requestCallback = null)
        {
            //Call api to Add Donation request On SERVER SIDE and update client side donation request data in memory
            donationRequestManager.Request(playerCard, (result) =>
            {
                // Forwards the result unchanged; all local updates happen inside
                // DonationRequestManager.
                requestCallback?.Invoke(result);
            });
        }
        
        /// <summary>
        /// Send donation to clan member
        /// </summary>
        /// <param name="requesterID">Clan member to be donated</param>
        /// <param name="amount">Amount to be donated</param>
        /// <param name="donateCallback">Response of Donate API</param>
        public void Donate(string requesterID, int amount, Action<bool> donateCallback = null)
        {
            donationRequestManager.Donate(requesterID,amount,(result) =>
            {
                donateCallback?.Invoke(result);
            });
        }

        /// <summary>
        /// Claim card donation when request is complete or time expires
        /// </summary>
        /// <param name="claimCallback">Response of Claim API</param>
        public void Claim(Action<bool> claimCallback = null)
        {
            donationRequestManager.Claim((result) =>
            {
                claimCallback?.Invoke(result);
            });
        }

        //On new incoming donation notification event from server, update donation notifications accordingly
        public void OnChatMessage(ChatEvent chatMessage)
        {
            // Event types other than these three are ignored.
            switch (chatMessage.EventType)
            {
                case ChatEvent.Type.DonationReceived:
                    // Each cast assumes the runtime type matches EventType; a mismatch throws
                    // InvalidCastException.
                    HandleOnReceivedCardDonation((DonationReceivedEvent) chatMessage);
                    break;
                case ChatEvent.Type.DonationRequest:
                    HandleOnReceiveDonationRequest((DonationRequestEvent)chatMessage);
                    break;
                case ChatEvent.Type.CardClaim:
                    HandleOnReceivedClaimDonationRequest((DonationClaimEvent) chatMessage);
                    break;
            }
        }

        private void HandleOnReceivedCardDonation([NotNull] DonationReceivedEvent chatMessage)
        {
            var clanMember = clan.GetMemberByID(chatMessage.RequesterID);
            Debug.Assert(clanMember != null, "Something is wrong with Clan member ID: " + chatMessage.RequesterID);
            
            // Only the requester gets the in-game notification; every listener still gets
            // CardDonationReceived.
            if (chatMessage.RequesterID == CurrentPlayer.Profile.PlayerId)
            {
                InGameNotificationManager.Instance.EnqueueNotification(new ClanInGameNotificationData(clan, chatMessage));
            }

            CardDonationReceived?.Invoke(clanMember);
        }
        private void HandleOnReceiveDonationRequest([NotNull] DonationRequestEvent chatMessage)
        {
            var clanMember = clan.GetMemberByID(chatMessage.OwnerID);
            Debug.Assert(clanMember != null, "Something is wrong with Clan member ID: " + chatMessage.OwnerID);
            // Raised even if the member lookup failed, passing null.
            DonationRequestReceived?.Invoke(clanMember);
        }

        private void HandleOnReceivedClaimDonationRequest([NotNull] DonationClaimEvent chatMessage)
        {
            var clanMember = clan.GetMemberByID(chatMessage.OwnerID);
            Debug.Assert(clanMember != null, "Something is wrong with Clan member ID: " + chatMessage.OwnerID);
            ClaimDonationRequestReceived?.Invoke(clanMember);
        }
        
    }
}
