/*
 * Turns clan chat system events, such as kicks, role changes, donations, joins and friendly match
 * results, into one localized line of text. Each event type picks a format string from a shared
 * map and fills its placeholders with names from the concrete event subclass. The map is built the
 * first time LocalizeStatus runs, from the game data's chat activity list, and is shared by all
 * instances.
 */
using System.Collections.Generic;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans
{
  public class StatusMessageItem : ChatMessageItem
  {
    /// <summary>
    /// Static and filled once, so every item uses the same localized texts for as long as the
    /// process runs.
    /// </summary>
    private static Dictionary<ChatEvent.Type, string> chatLocalizationMap;
    [SerializeField]
    private Text statusText;

    public override void SetMessageData(ChatEvent message)
    {
      // Stays empty for unknown types, which leaves the label blank.
      string statusMessage = string.Empty;
      switch (message.EventType)
      {
        case ChatEvent.Type.Kicked:
          KickEvent kickEvent = (KickEvent) message;
          // The kicked player goes into {0} and the kicker into {1}.
          statusMessage = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), kickEvent.KickedName, kickEvent.KickerName);
          break;
        case ChatEvent.Type.RequestDecline:
          DeclinedEvent declinedEvent = (DeclinedEvent) message;
          // The event owner goes into {0} and the declined player into {1}.
          statusMessage = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), message.OwnerName, declinedEvent.DeclinedName);
          break;
        case ChatEvent.Type.RequestCancel:
          CancelEvent cancelEvent = (CancelEvent) message;
          statusMessage = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), cancelEvent.CancelName);
          break;
        case ChatEvent.Type.Promoted:
          ChangedMemberRoleEvent memberRoleEvent = (ChangedMemberRoleEvent) message;
          // The Promoted type covers both directions: IsPromotion chooses the promoted or the
          // demoted text, with the player name in {0} and the role in {1}.
          statusMessage = string.Format(!memberRoleEvent.IsPromotion() ? StatusMessageItem.LocalizeStatus(ChatEvent.Type.Demoted) : StatusMessageItem.LocalizeStatus(ChatEvent.Type.Promoted), memberRoleEvent.ChangedPlayerName, memberRoleEvent.Role);
          break;
        case ChatEvent.Type.DonationReceived:
          DonationReceivedEvent receivedEvent = (DonationReceivedEvent) message;
          statusMessage = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), receivedEvent.DonorName, receivedEvent.RequesterName);
          break;
        case ChatEvent.Type.AcceptJoinRequest:
          AcceptJoinEvent acceptJoinEvent = (AcceptJoinEvent) message;
          statusMessage = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), acceptJoinEvent.OwnerName, acceptJoinEvent.NewMemberName);
          break;
        case ChatEvent.Type.Online:
        case ChatEvent.Type.Offline:
        case ChatEvent.Type.DonationRequest:
        case ChatEvent.Type.Joined:
        case ChatEvent.Type.Left:
        case ChatEvent.Type.Edit:
        case ChatEvent.Type.CardClaim:
          // These types only need the event owner's name in {0}.
          statusMessage = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), message.OwnerName);
          break;
        case ChatEvent.Type.CancelFriendlyMatch:
          statusMessage = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), message.OwnerName);
          break;
        case ChatEvent.Type.AcceptFriendlyMatch:
          AcceptFriendlySparringEvent friendlySparringEvent = (AcceptFriendlySparringEvent) message;
          // The challenger goes into {0} and the owner into {1}.
          statusMessage = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), friendlySparringEvent.ChallengerName, friendlySparringEvent.OwnerName);
          break;
        case ChatEvent.Type.FriendlyMatchResult:
          FriendlySparringResultEvent sparringResultEvent = (FriendlySparringResultEvent) message;
          string resultLabel = string.Empty;
          string firstPlayerName = string.Empty;
          string secondPlayerName = string.Empty;
          // A draw keeps the owner/opponent order. Otherwise the winner comes first. Either way
          // the format gets the first name, the result label and the second name.
          if (sparringResultEvent.IsMatchDraw())
          {
            resultLabel = "battle/result/label-draws".Get((LocalizationSourceData) null, true);
            firstPlayerName = sparringResultEvent.OwnerName;
            secondPlayerName = sparringResultEvent.OpponentName;
          }
          else
          {
            resultLabel = "battle/result/label-wins".Get((LocalizationSourceData) null, true);
            firstPlayerName = sparringResultEvent.GetWinnerName();
            secondPlayerName = sparringResultEvent.GetLoserName();
          }
          statusMessage = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), firstPlayerName, resultLabel, secondPlayerName);
          break;
        case ChatEvent.Type.TournamentRegistered:
          // This text is used as it stands, with no placeholders filled.
          statusMessage = StatusMessageItem.LocalizeStatus(message.EventType);
          break;
        default:
          // Unknown types raise an assertion and leave the text empty.
          Debug.Assert(false, "Invalid message type");
          break;
      }
      this.statusText.text = statusMessage;
    }

    private static string LocalizeStatus(ChatEvent.Type status)
    {
      // Built on the first call, so GameData must already be loaded when the first status item is
      // shown.
      if (StatusMessageItem.chatLocalizationMap == null)
      {
        StatusMessageItem.chatLocalizationMap = new Dictionary<ChatEvent.Type, string>();
        // If two activities share a Status, the later one overwrites the earlier.
        foreach (ChatActivity chatActivity in Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.ChatActivity)
          StatusMessageItem.chatLocalizationMap[chatActivity.Status] = Singleton<LocalizationManager>.Instance.GetLocalizedString(chatActivity.LocalizationKey, (LocalizationSourceData) null, true);
      }
      string localizedStatus;
      if (StatusMessageItem.chatLocalizationMap.TryGetValue(status, out localizedStatus))
        return localizedStatus;
      // A type with no entry gives its name plus " undefined", such as "Kicked undefined". That
      // text then goes to string.Format as the format, and with no placeholders the names are
      // ignored.
      return status + " undefined";
    }
  }
}
