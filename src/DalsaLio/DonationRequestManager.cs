using System;
using TaltaTix.Backend;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Clans.Donation.Requests;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Clans.Donation
{
    /// <summary>
    /// Sends donation request, donate and claim calls, and applies the server's responses to local
    /// clan and player data. On failure local data is left as it was, and every callback receives
    /// response.IsSuccess.
    /// </summary>
    public class DonationRequestManager
    {
        /// <summary>
        /// Call server api for card request and update card request and and player clan member data with response from server
        /// </summary>
        /// <param name="requestedCard">Card to be requested</param>
        /// <param name="requestCallback">Callback on requesting card - whether request is successful or not</param>
        public void Request(PlayerCard requestedCard, Action<bool> requestCallback)
        {
            RequestCardDonation.Params args = new RequestCardDonation.Params
            {
                PlayerID = CurrentPlayer.Profile.PlayerId,
                ClanID = ClanSystem.Instance.PlayerClan.Data.ID,
                GameDataCardID = requestedCard.GameDataID
            };
            var requestReq =
                new RequestCardDonation(args, (response) =>
                {
                    //Success
                    if (response.IsSuccess)
                    {
                        ResponseSuccess successResponse = response as ResponseSuccess;
                        var responseData = successResponse.ModelData as RequestCardDonationResponse;
                        //Update clan member data on login player side/UI
                        ClanSystem.Instance.PlayerClan.GetCurrentPlayerClanMember()
                            .UpdateClanMemberData(responseData.RequesterClanMemberData);
                        //Schedule server donation expiration notifications
                        ClanSystem.Instance.PlayerClan.ScheduleDonationExpiredNotification();
                        // The amount comes from the server's member data, so analytics logs what
                        // the server recorded.
                        HopeAnalytics.Instance.Clan.LogCardRequested(args.ClanID, requestedCard.GameDataID, requestedCard.GetItemRarity(), 
                            responseData.RequesterClanMemberData.DonationRequest.CardRequestAmount);
                    }
                    
                    // Invoked on both success and failure, after the local updates.
                    requestCallback?.Invoke(response.IsSuccess);
                });
            MonoSingleton<BackendService>.Instance.SendRequest(requestReq);
        }

        
        /// <summary>
        /// Call server API for sending card donation to player and update clan member data accordingly
        /// </summary>
        /// <param name="requesterID">Clan member ID to whom donation to be send</param>
        /// <param name="amount">Amount of requested card to be donated</param>
        /// <param name="donateCallback">Callback on donating - whether Donation is successful or not</param>
        public void Donate(string requesterID, int amount, Action<bool> donateCallback)
        {
            var args = new Requests.SendCardDonation.Params();
            var reqMember =  ClanSystem.Instance.PlayerClan.GetMemberByID(requesterID);
            // The looked-up member is used only for this check; the request is built from the
            // requesterID argument.
            UnityEngine.Debug.Assert(reqMember != null, "Something is wrong with requester's ClanMember data!");
            args.RequesterPlayerID = requesterID;
            args.DonatorPlayerID = CurrentPlayer.Profile.PlayerId;
            args.DonateAmount = amount;
            var preDonationSoftCurrency = CurrentPlayer.Profile.SoftCurrency;
            var request =  new SendCardDonation(args, (response) =>
            {
                //Success
                if (response.IsSuccess)
                {
                    ResponseSuccess successResponse = response as ResponseSuccess;
                    var responseData = successResponse.ModelData as SendCardDonationResponse;
                    // The local profile is replaced with the server's user after the donation.
                    CurrentPlayer.UpdatePlayerProfile(responseData.User, true);
                    UpdatePlayerCard(responseData.DonatedCard);
                    var clan = ClanSystem.Instance.PlayerClan;
                    clan.GetCurrentPlayerClanMember().UpdateClanMemberData(responseData.DonorClanMemberData);
                    // Resolved from the response's player ID, not from the requesterID argument.
                    var reqMemberClan = clan.GetMemberByID(responseData.RequesterClanMemberData.PlayerID);
                    UnityEngine.Debug.Assert(reqMemberClan != null, "Something is wrong with requester clan member :" + responseData.RequesterClanMemberData.PlayerID);
                    reqMemberClan.UpdateClanMemberData(responseData.RequesterClanMemberData);
                    HopeAnalytics.Instance.Clan.LogCardDonated(responseData.DonorClanMemberData.ClanID, preDonationSoftCurrency, responseData);
                }
                
                donateCallback?.Invoke(response.IsSuccess);
            });
            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }
        
        
        /// <summary>
        /// Call server API to claim card donation and update card and donation request data accordingly
        /// </summary>
        /// <param name="claimCallback">Callback on claiming donation - whether claimation is successful or not</param>
        public void Claim(Action<bool> claimCallback)
        {
            ClaimDonation.Params args = new ClaimDonation.Params
            {
                ClanID = ClanSystem.Instance.PlayerClan.Data.ID,
                PlayerID = CurrentPlayer.Profile.PlayerId
            };
            // Snapshot taken before sending because the success path clears this data, and the
            // timeout log needs it. DonationRequest must be non-null here.
            var memberDonationRequest = ClanSystem.Instance.PlayerClan.GetCurrentPlayerClanMember().Data.DonationRequest;
            bool donationRequestCompleted = memberDonationRequest.IsCardRequestComplete();
            int donationRequestAmount = memberDonationRequest.CardRequestAmount;
            int donationRecievedAmount = memberDonationRequest.GetTotalCardReceivedAmount();
            var request = new ClaimDonation(args, (response) =>
            {
                //Success
                if (response.IsSuccess)
                {
                    ResponseSuccess successResponse = response as ResponseSuccess;
                    var responseData = successResponse.ModelData as ClaimDonationResponse;
                    //Cancel Donation Expiration 
                    ClanSystem.Instance.PlayerClan.CancelDonationExpiredNotification();
                    //Clear clan member donation data
                    ClanSystem.Instance.PlayerClan.GetCurrentPlayerClanMember().Data.DonationRequest
                        .ClearRequestedCardData();
                    //Update player card data with received card
                    UpdatePlayerCard(responseData.ClaimedCard);
                    
                    // Only claims of an unfilled request are logged as timeouts.
                    if (!donationRequestCompleted)
                    {
                        MonoSingleton<HopeAnalytics>.Instance.Clan.LogCardDonationTimeout(args.ClanID, responseData.ClaimedCard, donationRequestAmount, donationRecievedAmount);
                    }
                }

                claimCallback?.Invoke(response.IsSuccess);
            });
            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        //Update PlayerCardData
        private void UpdatePlayerCard(PlayerCard card)
        {
            // Wraps the single card in an array for the batch update.
            CurrentPlayer.Data.UpdatePlayerCardData(new[] { card });
        }
    }
}
