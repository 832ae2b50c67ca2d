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
    private static Dictionary<ChatEvent.Type, string> chatLocalizationMap;
    [SerializeField]
    private Text statusText;

    public override void SetMessageData(ChatEvent message)
    {
      string str1 = string.Empty;
      switch (message.EventType)
      {
        case ChatEvent.Type.Kicked:
          KickEvent kickEvent = (KickEvent) message;
          str1 = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), kickEvent.KickedName, kickEvent.KickerName);
          break;
        case ChatEvent.Type.RequestDecline:
          DeclinedEvent declinedEvent = (DeclinedEvent) message;
          str1 = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), message.OwnerName, declinedEvent.DeclinedName);
          break;
        case ChatEvent.Type.RequestCancel:
          CancelEvent cancelEvent = (CancelEvent) message;
          str1 = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), cancelEvent.CancelName);
          break;
        case ChatEvent.Type.Promoted:
          ChangedMemberRoleEvent memberRoleEvent = (ChangedMemberRoleEvent) message;
          str1 = string.Format(!memberRoleEvent.IsPromotion() ? StatusMessageItem.LocalizeStatus(ChatEvent.Type.Demoted) : StatusMessageItem.LocalizeStatus(ChatEvent.Type.Promoted), memberRoleEvent.ChangedPlayerName, memberRoleEvent.Role);
          break;
        case ChatEvent.Type.DonationReceived:
          DonationReceivedEvent receivedEvent = (DonationReceivedEvent) message;
          str1 = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), receivedEvent.DonorName, receivedEvent.RequesterName);
          break;
        case ChatEvent.Type.AcceptJoinRequest:
          AcceptJoinEvent acceptJoinEvent = (AcceptJoinEvent) message;
          str1 = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), acceptJoinEvent.OwnerName, acceptJoinEvent.NewMemberName);
          break;
        case ChatEvent.Type.Online:
        case ChatEvent.Type.Offline:
        case ChatEvent.Type.DonationRequest:
        case ChatEvent.Type.Joined:
        case ChatEvent.Type.Left:
        case ChatEvent.Type.Edit:
        case ChatEvent.Type.CardClaim:
          str1 = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), message.OwnerName);
          break;
        case ChatEvent.Type.CancelFriendlyMatch:
          str1 = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), message.OwnerName);
          break;
        case ChatEvent.Type.AcceptFriendlyMatch:
          AcceptFriendlySparringEvent friendlySparringEvent = (AcceptFriendlySparringEvent) message;
          str1 = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), friendlySparringEvent.ChallengerName, friendlySparringEvent.OwnerName);
          break;
        case ChatEvent.Type.FriendlyMatchResult:
          FriendlySparringResultEvent sparringResultEvent = (FriendlySparringResultEvent) message;
          string str2 = string.Empty;
          string str3 = string.Empty;
          string str4 = string.Empty;
          if (sparringResultEvent.IsMatchDraw())
          {
            str2 = "battle/result/label-draws".Get((LocalizationSourceData) null, true);
            str3 = sparringResultEvent.OwnerName;
            str4 = sparringResultEvent.OpponentName;
          }
          else
          {
            str2 = "battle/result/label-wins".Get((LocalizationSourceData) null, true);
            str3 = sparringResultEvent.GetWinnerName();
            str4 = sparringResultEvent.GetLoserName();
          }
          str1 = string.Format(StatusMessageItem.LocalizeStatus(message.EventType), str3, str2, str4);
          break;
        case ChatEvent.Type.TournamentRegistered:
          str1 = StatusMessageItem.LocalizeStatus(message.EventType);
          break;
        default:
          Debug.Assert(false, "Invalid message type");
          break;
      }
      this.statusText.text = str1;
    }

    private static string LocalizeStatus(ChatEvent.Type status)
    {
      if (StatusMessageItem.chatLocalizationMap == null)
      {
        StatusMessageItem.chatLocalizationMap = new Dictionary<ChatEvent.Type, string>();
        foreach (ChatActivity chatActivity in Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.ChatActivity)
          StatusMessageItem.chatLocalizationMap[chatActivity.Status] = Singleton<LocalizationManager>.Instance.GetLocalizedString(chatActivity.LocalizationKey, (LocalizationSourceData) null, true);
      }
      string str;
      if (StatusMessageItem.chatLocalizationMap.TryGetValue(status, out str))
        return str;
      return status + " undefined";
    }
  }
}
