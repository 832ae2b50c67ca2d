/*
 * Base type for every clan chat event deserialized from server payloads. Opt-in serialization
 * means only members marked JsonProperty are read, so each subclass exposes its fields that way
 * and reports its kind through the abstract EventType. EventActionMap ties each server action
 * string to its concrete class, which Chat hands to the backend so the right subclass is built.
 * OwnerID is the identity most logic keys on, and several subclasses overwrite it after
 * deserialization, so who counts as owner depends on the event type.
 */
namespace TaltaTix.Hope.Clans
{
    using System;
    using System.Collections.Generic;
    using Backend;
    using Hope.PlayerManagement;
    using Newtonsoft.Json;
    using UI.Clans;

    /// <summary>
    /// Under opt-in, properties without JsonProperty, such as EventType, are neither read nor
    /// written.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ChatEvent : ResponseData
    {
        public enum Type
        {
            Online,
            Offline,

            Say,
            JoinRequest,
            DonationReceived,
            DonationRequest,
            Joined,
            Left,
            Kicked,
            Demoted,
            Promoted,

            FriendlyMatchResult,
            FriendlyMatchRequest,

            AcceptFriendlyMatch,
            CancelFriendlyMatch,

            Edit,
            RequestDecline,
            RequestCancel,
            CardClaim,
            CardTimeOut,
            ChangedName,
            AcceptJoinRequest,
            UpdatedPVPRating,
            TournamentRegistered,
            TournamentUnregistered
        }

        [JsonProperty("owner_id")]
        public string OwnerID { get; set; }

        [JsonProperty("owner_name")]
        public string OwnerName { get; set; }

        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("message_id")]
        public string MessageID { get; private set; }

        /// <summary>
        /// Keys are server action names and values are the classes to deserialize into; Chat
        /// registers every key as a server event and pairs each key with its type.
        /// </summary>
        public static Dictionary<string, System.Type> EventActionMap = new Dictionary<string, System.Type>()
            {
                { OnlineEvent.ActionName, typeof(OnlineEvent)},
                { SayEvent.ActionName, typeof(SayEvent)},
                { OfflineEvent.ActionName, typeof(OfflineEvent)},
                { CancelEvent.ActionName, typeof(CancelEvent)},
                { JoinRequestEvent.ActionName, typeof(JoinRequestEvent)},
                { LeftEvent.ActionName, typeof(LeftEvent)},
                { JoinedEvent.ActionName, typeof(JoinedEvent)},
                { EditEvent.ActionName, typeof(EditEvent)},
                { KickEvent.ActionName, typeof(KickEvent)},
                { DonationRequestEvent.ActionName, typeof(DonationRequestEvent)},
                { DeclinedEvent.ActionName, typeof(DeclinedEvent)},
                { ChangedMemberRoleEvent.ActionName, typeof(ChangedMemberRoleEvent)},
                { DonationReceivedEvent.ActionName, typeof(DonationReceivedEvent)},
                { DonationClaimEvent.ActionName, typeof(DonationClaimEvent)},
                { ChangedNameEvent.ActionName, typeof(ChangedNameEvent)},
                { AcceptJoinEvent.ActionName, typeof(AcceptJoinEvent)},
                { FriendlyMatchEvent.ActionName, typeof(FriendlyMatchEvent)},
                { CancelFriendlySparringEvent.ActionName, typeof(CancelFriendlySparringEvent)},
                { AcceptFriendlySparringEvent.ActionName, typeof(AcceptFriendlySparringEvent)},
                { FriendlySparringResultEvent.ActionName, typeof(FriendlySparringResultEvent)},
                { "UPDATED_PVP_RATING", typeof(UpdatePVPRatingEvent)},
                { "REGISTERED_TOURNAMENT", typeof(TournamentRegisterEvent)},
                { "UNREGISTERED_TOURNAMENT", typeof(TournamentUnregisterEvent)},
            };


        public abstract Type EventType { get; }

        /// <summary>
        /// Compares against the current player's id, so the result follows whichever id the
        /// subclass put in OwnerID, such as the donor for DonationReceivedEvent or the kicker for
        /// KickEvent.
        /// </summary>
        public bool IsSentByCurrentPlayer()
        {
            return OwnerID == CurrentPlayer.Data.User.PlayerId;
        }

        /// <summary>
        /// Only Say depends on the sender: the player's own lines align right and others' lines
        /// left; join requests sit in the middle and every other type stretches.
        /// </summary>
        public ChatAlignment GetAlignment()
        {
            if (EventType == Type.Say)
            {
                if (IsSentByCurrentPlayer())
                    return ChatAlignment.Right;
                return ChatAlignment.Left;
            }

            if (EventType == Type.JoinRequest)
                return ChatAlignment.Middle;

            return ChatAlignment.Stretch;
        }
    }
}
