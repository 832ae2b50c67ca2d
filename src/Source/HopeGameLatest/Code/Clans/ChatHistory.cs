/*
 * Builds the initial, time-ordered chat list from two server arrays, activities and messages.
 * Activities pass through join-request pruning, which gathers kicks, leaves, declines and cancels
 * from both arrays and drops any join request superseded by one of them or by the applicant
 * already being a member. Messages are added apart from null payloads and events IsFiltered
 * rejects. The combined list is sorted by Timestamp, and Chat later takes it over as its Messages.
 */
namespace TaltaTix.Hope.Clans
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Requests;

    public class ChatHistory
    {
        public readonly List<ChatEvent> Events;
        /// <summary>
        /// Types in this set are exempt from the own-message check in IsFiltered; any other type is
        /// hidden when the current player sent it.
        /// </summary>
        private static HashSet<ChatEvent.Type> ignoreFilter = new HashSet<ChatEvent.Type>()
        {
            ChatEvent.Type.Say,
            ChatEvent.Type.UpdatedPVPRating,
            ChatEvent.Type.FriendlyMatchResult,
            ChatEvent.Type.AcceptJoinRequest,
            ChatEvent.Type.RequestDecline,
            ChatEvent.Type.RequestCancel
        };

        public ChatHistory(ClanMessage[] activities, ClanMessage[] messages, ClanData clanData)
        {
            // Capacity covers every entry, though pruning and filtering can leave fewer.
            Events = new List<ChatEvent>(activities.Length + messages.Length);

            ProcessActivities(activities, messages, clanData);
            ProcessMessages(messages);
            // Ascending by Timestamp; List.Sort is not stable, so events with equal timestamps may
            // end up in any order.
            Events.Sort((m0, m1) => m0.Timestamp.CompareTo(m1.Timestamp));
        }

        /// <summary>
        /// Example: a Say from the current player returns false and is kept, while a JoinRequest
        /// from the current player returns true and is hidden.
        /// </summary>
        public static bool IsFiltered(ChatEvent chatEvent)
        {
            if (ignoreFilter.Contains(chatEvent.EventType))
                return false;

            return chatEvent.IsSentByCurrentPlayer();
        }

        /// <summary>
        /// Join requests arriving here are not pruned; only null payloads and filtered events are
        /// skipped.
        /// </summary>
        private void ProcessMessages(ClanMessage[] messages)
        {
            for (var i = 0; i < messages.Length; i++)
            {
                if (messages[i].ChatEvent != null && !IsFiltered(messages[i].ChatEvent))
                    Events.Add(messages[i].ChatEvent);
            }
        }

        private void ProcessActivities(ClanMessage[] activities, ClanMessage[] messages, ClanData clanData)
        {
            // Temporary Clan built from clanData, used only for GetMemberByID lookups.
            var clan = new Clan(clanData);

            // Extra memory allocation to process removed join requests
            var estimatedCount = activities.Length / 5;
            // Starting capacity is a fifth of the activities, so 23 activities give 4 per list;
            // the lists grow past it as needed.
            var kickedEvents = new List<KickEvent>(estimatedCount);
            var leftEvents = new List<LeftEvent>(estimatedCount);
            var declinedEvents = new List<DeclinedEvent>(estimatedCount);
            var cancelledEvents = new List<CancelEvent>(estimatedCount);

            // Superseding events are gathered from both arrays, so a decline or kick found in
            // messages can still retire a join request found in activities.
            var combinedMessages = new List<ClanMessage>(activities.Length + messages.Length);
            combinedMessages.AddRange(activities);
            combinedMessages.AddRange(messages);
            for (int i = 0; i < combinedMessages.Count; i++)
            {
                var chatEvent = combinedMessages[i].ChatEvent;

                if (chatEvent == null)
                    continue;

                switch (chatEvent.EventType)
                {
                    case ChatEvent.Type.Kicked:
                        kickedEvents.Add(chatEvent as KickEvent);
                        break;
                    case ChatEvent.Type.Left:
                        leftEvents.Add(chatEvent as LeftEvent);
                        break;
                    case ChatEvent.Type.RequestDecline:
                        declinedEvents.Add(chatEvent as DeclinedEvent);
                        break;
                    case ChatEvent.Type.RequestCancel:
                        cancelledEvents.Add(chatEvent as CancelEvent);
                        break;
                }
            }

            // Each check needs the superseding event to be strictly later: a join request at 100
            // from player P is removed by a decline of P at 150, but not by one at 90 or at 100.
            Func<ChatEvent, bool> isJoinRequestRemoved = joinRequest =>
                {
                    for (int i = 0; i < declinedEvents.Count; i++)
                    {
                        if (declinedEvents[i].DeclinedPlayerID == joinRequest.OwnerID
                            && declinedEvents[i].Timestamp > joinRequest.Timestamp)
                            return true;
                    }

                    return false;
                };

            Func<ChatEvent, bool> isMemberKicked = joinRequest =>
                {
                    for (int i = 0; i < kickedEvents.Count; i++)
                    {
                        if (kickedEvents[i].KickedPlayerID == joinRequest.OwnerID
                            && kickedEvents[i].Timestamp > joinRequest.Timestamp)
                            return true;
                    }

                    return false;
                };

            // Matches on the leaver's OwnerID, whereas kicks match KickedPlayerID and declines
            // DeclinedPlayerID.
            Func<ChatEvent, bool> isMemberLeft = joinRequest =>
                {
                    for (int i = 0; i < leftEvents.Count; i++)
                    {
                        if (leftEvents[i].OwnerID == joinRequest.OwnerID
                            && leftEvents[i].Timestamp > joinRequest.Timestamp)
                            return true;
                    }

                    return false;
                };

            Func<ChatEvent, bool> isJoinRequestCancelled = joinRequest =>
                {
                    for (int i = 0; i < cancelledEvents.Count; i++)
                    {
                        // owner is the sender and requester of the joining event
                        if (cancelledEvents[i].OwnerID == joinRequest.OwnerID
                            && cancelledEvents[i].Timestamp > joinRequest.Timestamp)
                            return true;
                    }

                    return false;
                };

            // Only activities are pruned, and non-join events from activities go through
            // IsFiltered just like messages.
            for (int i = 0; i < activities.Length; i++)
            {
                ChatEvent chatEvent = activities[i].ChatEvent;

                if (chatEvent == null)
                    continue;

                if (chatEvent.EventType == ChatEvent.Type.JoinRequest)
                {
                    // Any one condition drops the request, so an applicant who is now a member is
                    // hidden even without a later event.
                    if (clan.GetMemberByID(chatEvent.OwnerID) != null  // player became a member eventually
                        || isJoinRequestRemoved(chatEvent) // member has declined it
                        || isMemberKicked(chatEvent) // member was kicked
                        || isJoinRequestCancelled(chatEvent) // request has been cancelled by the user himself
                        || isMemberLeft(chatEvent) // member has left the clan
                        )
                        continue;
                }

                if (!IsFiltered(chatEvent))
                    Events.Add(chatEvent);
            }
        }
    }
}
