/*
 * Builds the title, body and sound for a clan notification from either a chat event or a clan
 * membership event. Each constructor stores its event, fills in the text through the matching
 * CreateNotificationMessage overload, and then picks a sound through the matching
 * SetNotificationSound overload. Each overload switches on the event's type and leaves values
 * unset for any type it does not handle. The notification is always of the Clan type with Low
 * priority.
 */
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UI.Clans;
using UnityEngine;

namespace TaltaTix.Hope.NotificationManagement
{
    public class ClanInGameNotificationData : BaseInGameNotificationData
    {
        /// <summary>
        /// Only one of chatEvent and clanEvent is set; which one depends on the constructor used.
        /// </summary>
        private ChatEvent chatEvent;
        private ClanEvent clanEvent;
        private string clanName;

        // Notification created from chatEvent
        public ClanInGameNotificationData(Clan clan, ChatEvent chatEvent)
        {
            // Clan is assigned before the message is built because the Kicked case reads
            // Clan.Data.Name.
            this.Clan = clan;
            this.chatEvent = chatEvent;
            clanEvent = null;
            CreateNotificationMessage(chatEvent);
            SetNotificationSound(chatEvent);
        }
               
        // Notification created from join clan event which clan object is initially null
        public ClanInGameNotificationData(Clan clan, ClanEvent clanEvent, string clanName = "")
        {
            Debug.Assert(clanEvent != null || !string.IsNullOrEmpty(clanName), "Something is wrong in creating clan in-game notification data");
            // Clan may be null here. clanName is stored before the message is built so that the
            // title can fall back to it.
            this.Clan = clan;
            this.clanEvent = clanEvent;
            chatEvent = null;
            this.clanName = clanName;
            CreateNotificationMessage(clanEvent);
            SetNotificationSound(clanEvent);
        }

        public override InGameNotificationType Type { get { return InGameNotificationType.Clan; } }

        public override InGameNotificationPriority Priority { get { return InGameNotificationPriority.Low; } }

        public string NotificationTitleMessage { get; private set; }

        public string NotificationBodyMessage { get; private set; }

        public Sound.SoundIDs NotificationSound { get; private set; }

        public Clan Clan { get; private set; }

        /// <summary>
        /// A role change plays the positive sound for a promotion and the negative sound for a
        /// demotion. Join requests and donations play the positive sound and kicks the negative
        /// one. Any other type leaves NotificationSound at its default value.
        /// </summary>
        private void SetNotificationSound(ChatEvent chatEvent)
        {
            switch (chatEvent.EventType)
            {
                case ChatEvent.Type.Promoted:
                    // The explicit cast needs Promoted events to be ChangedMemberRoleEvent
                    // instances; any other class would throw InvalidCastException.
                    ChangedMemberRoleEvent e = (ChangedMemberRoleEvent)chatEvent;
                    this.NotificationSound = e.IsPromotion() ? Sound.SoundIDs.ClanPositiveNotification : Sound.SoundIDs.ClanNegativeNotification;
                    break;
                case ChatEvent.Type.JoinRequest:
                case ChatEvent.Type.DonationReceived:
                    this.NotificationSound = Sound.SoundIDs.ClanPositiveNotification;
                    break;
                case ChatEvent.Type.Kicked:
                    this.NotificationSound = Sound.SoundIDs.ClanNegativeNotification;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Joined plays the positive sound and Declined the negative one; other clan event types
        /// leave the sound unchanged.
        /// </summary>
        private void SetNotificationSound(ClanEvent clanEvent)
        {
            switch (clanEvent.EvenType)
            {
                case ClanEvent.Type.Joined:
                    this.NotificationSound = Sound.SoundIDs.ClanPositiveNotification;
                    break;
                case ClanEvent.Type.Declined:
                    this.NotificationSound = Sound.SoundIDs.ClanNegativeNotification;
                    break;
            }
        }

        /// <summary>
        /// The title names the person or clan involved, and the body is the text returned by Get
        /// for a notification key. Event types not handled here leave both strings null.
        /// </summary>
        private void CreateNotificationMessage(ChatEvent chatEvent)
        {
            switch (chatEvent.EventType)
            {
                case ChatEvent.Type.DonationReceived:
                    this.NotificationTitleMessage = ((DonationReceivedEvent)chatEvent).DonorName;
                    this.NotificationBodyMessage = "notification/in-game-notification/clan/donated".Get();
                    break;
                case ChatEvent.Type.Promoted:
                    ChangedMemberRoleEvent e = (ChangedMemberRoleEvent)chatEvent;
                    string message = e.IsPromotion() ? "notification/in-game-notification/clan/promoted".Get() : "notification/in-game-notification/clan/demoted".Get();
                    // The promoted or demoted text is a format string; its first placeholder
                    // receives the display name of the role.
                    this.NotificationBodyMessage = string.Format(message, ClanLocalizationLookupHelper.GetRoleLocalization(e.Role));
                    this.NotificationTitleMessage = e.ManagerName;
                    break;
                case ChatEvent.Type.Kicked:
                    // For a kick, the clan name is both the title and the body's format argument,
                    // so Clan must be non-null on this path.
                    this.NotificationTitleMessage = this.Clan.Data.Name;
                    this.NotificationBodyMessage = string.Format("notification/in-game-notification/clan/kicked".Get(), this.Clan.Data.Name);
                    break;
                case ChatEvent.Type.JoinRequest:
                    JoinRequestEvent joinRequestEvent = (JoinRequestEvent)chatEvent;
                    this.NotificationTitleMessage = joinRequestEvent.Member.PlayerName;
                    this.NotificationBodyMessage = "notification/in-game-notification/clan/request-to-join".Get();
                    break;
                default:
                    break;
            }
        }

        private void CreateNotificationMessage(ClanEvent clanEvent)
        {
            // The title is set for every clan event type, but only Joined and Declined set a body;
            // other types leave it null.
            this.NotificationTitleMessage = this.Clan != null ? this.Clan.Data.Name : this.clanName;
            switch (clanEvent.EvenType)
            {
                case ClanEvent.Type.Joined:
                    this.NotificationBodyMessage = "notification/in-game-notification/clan/accepted".Get();
                    break;
                case ClanEvent.Type.Declined:
                    this.NotificationBodyMessage = "notification/in-game-notification/clan/declined".Get();
                    break;
            }
        }
    }
}
