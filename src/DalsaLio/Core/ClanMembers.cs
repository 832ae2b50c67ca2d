/*
 * Wraps one clan member's server data in a role-specific object that answers permission queries
 * and tracks donation-request state. Create picks the subclass from the data's role. Later updates
 * replace the data wholesale and raise ClanMemberDataUpdated so listeners can refresh. Every
 * card-request check derives from the request timestamp plus a fixed 24-hour window, compared
 * against the backend's server time rather than the local clock.
 */
using System;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;


namespace TaltaTix.Hope.Clans
{

    public abstract class ClanMember
    {
        /// <summary>
        /// Reads through Data, so it reflects the latest UpdateClanMemberData call, while the
        /// subclass and its permission answers are fixed at creation.
        /// </summary>
        public Role Role => Data.Role;
        public ClanMemberData Data {get; private set;}
        public bool IsOnline {get; private set;}
        public event Action ClanMemberDataUpdated;

        public abstract bool CanPromoteTo(Role target);
        public abstract bool CanPromote(Role target);
        public abstract bool CanDemote(Role target);
        public abstract bool CanKick(Role target);
        public abstract bool CanChangeSettings();
        public abstract bool CanAcceptJoinRequest();
        public abstract bool CanBroadcastMessage();
        public abstract bool CanRegisterTournament();

        public static ClanMember Create(ClanMemberData clanMemberData)
        {
            ClanMember creation = null;
            switch (clanMemberData.Role)
            {
                case Role.Leader:
                    creation = new Leader();
                    break;
                case Role.CoLeader:
                    creation = new CoLeader();
                    break;
                case Role.Elder:
                    creation = new Elder();
                    break;
                case Role.Member:
                    creation = new Member();
                    break;
            }
            
            creation.Data = clanMemberData;
            // The current player is always marked online; any other member takes the server's
            // online flag.
            creation.IsOnline = CurrentPlayer.Data.User.PlayerId == creation.Data.PlayerID || creation.Data.Online;
            return creation;
        }

        public void SetOnlineStatus(bool status)
        {
            IsOnline = status;
        }

        public void UpdateClanMemberData(ClanMemberData data)
        {
            Data = data;
            ClanMemberDataUpdated?.Invoke();
        }

        /// <summary>
        /// Gets this member request card expiration timestamp
        /// </summary>
        public DateTime GetRequestCardExpireTimeStamp()
        {
            // Example: a request stamped at 10:00 expires at 10:00 the following day.
            return Data.RequestCardTimeStamp + TimeSpan.FromHours(24d);
        }

        /// <summary>
        /// Gets remaining time until this member's request card expires
        /// </summary>
        public TimeSpan GetRemainingTime()
        {
            // Goes negative once the expiry has passed, which is why callers test for <=
            // TimeSpan.Zero.
            return GetRequestCardExpireTimeStamp() - TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
        }

        /// <summary>
        /// CardDonationRequest can be requested if there is no card request and the last request period has passed
        /// </summary>
        public bool CanRequestCardDonation()
        {
            // Without an active request, the last request's timestamp still blocks a new one until
            // its 24 hours have passed.
            return !HasCardRequest() && GetRemainingTime() <= TimeSpan.Zero;
        }

        public bool HasRequestCardInProgress()
        {
            // For a member with a request, exactly one of this and HasExpiredCardDonationRequest
            // is true; without a request both are false.
            return HasCardRequest() && !HasExpiredCardDonationRequest();
        }

        public bool HasExpiredCardDonationRequest()
        {
            return HasCardRequest() && (GetRemainingTime() <= TimeSpan.Zero) ;
        }

        public bool CanClaimCardRequest()
        {
            // A request can be claimed early once it reports complete, or at any time after the
            // 24-hour window closes.
            return HasCardRequest() && (Data.DonationRequest.IsCardRequestComplete() || HasExpiredCardDonationRequest());
        }
        
        public bool HasCardRequest()
        {
            // A request object whose card ID is null or empty counts as no request.
            return Data.DonationRequest != null && !String.IsNullOrEmpty(Data.DonationRequest.GameDataCardID);
        }

        public void UpdateDonationRequestInfo(DonationRequestEvent requestEvent)
        {
            // Does nothing for a member without a request object; otherwise it starts the new
            // request with an empty received-card map before taking the timestamp and request data
            // from the event.
            if (Data.DonationRequest != null)
            {
                Data.DonationRequest.ReceivedCards = new System.Collections.Generic.Dictionary<string, int>();
                Data.SetRequestCardTimeStamp(requestEvent);
                Data.DonationRequest.SetDonationRequestData(requestEvent);
            }
        }

        public void UpdateReceivedDonations(DonationReceivedEvent receivedEvent)
        {
            Debug.Assert(Data.DonationRequest != null, $"Member should have donation request created but received donation!");
            // Replaces the whole received-card map with the event's map instead of merging counts.
            Data.DonationRequest.ReceivedCards = receivedEvent.ReceivedCards;
        }
    }

    /// <summary>
    /// Co-leaders may promote only Elders, demote only Members and kick only Members or Elders; the
    /// settings, join-request, broadcast and tournament checks all return true.
    /// </summary>
    public class CoLeader : ClanMember
    {
        public override bool CanPromoteTo(Role target)
        {
            // True only for Leader.
            return target == Role.Leader;
        }

        public override bool CanPromote(Role target)
        {
            return target == Role.Elder;
        }

        public override bool CanDemote(Role target)
        {
            return target == Role.Member;
        }

        public override bool CanKick(Role target)
        {
            return target == Role.Member || target == Role.Elder;
        }

        public override bool CanChangeSettings()
        {
            return true;
        }

        public override bool CanAcceptJoinRequest()
        {
            return true;
        }

        public override bool CanBroadcastMessage()
        {
            return true;
        }

        public override bool CanRegisterTournament()
        {
            return true;
        }
    }
}
