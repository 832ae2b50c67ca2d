/*
 * Shows a pending clan join request in chat with the requester's name, level, time and optional
 * Facebook name, plus accept, decline and profile buttons. SetMessageData binds the event and
 * subscribes the buttons and the event's Reset to handlers. OnReturned removes those
 * subscriptions, so each SetMessageData must be paired with an OnReturned. Accept and decline are
 * enabled only while the request is not done and the local member may accept requests.
 */
using System;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Localization;
using TaltaTix.SocialMedia;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans
{
  public class RequestMessageItem : ChatMessageItem
  {
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private Text facebookName;
    [SerializeField]
    private Text levelLabel;
    [SerializeField]
    private Text levelValue;
    [SerializeField]
    private Text timestamp;
    [SerializeField]
    private Text joinMessage;
    [SerializeField]
    private HopeButton acceptButton;
    [SerializeField]
    private HopeButton declineButton;
    [SerializeField]
    private HopeButton profileButton;
    private JoinRequestEvent message;

    public override void SetMessageData(ChatEvent msgData)
    {
      // Only JoinRequest events are valid here, since the next line casts the event to
      // JoinRequestEvent.
      Debug.Assert(msgData.EventType == ChatEvent.Type.JoinRequest, "Invalid message data!");
      this.message = (JoinRequestEvent) msgData;
      this.playerName.text = this.message.Member.PlayerName;
      // The Facebook label is reset first so a reused item doesn't show the previous requester's
      // name.
      this.facebookName.text = string.Empty;
      this.facebookName.gameObject.SetActive(false);
      // The Facebook name arrives asynchronously: the label is shown at once and stays empty until
      // the callback fills it.
      if (!string.IsNullOrEmpty(this.message.Member.FacebookID))
      {
        ((FacebookPlatform) PlatformManager.Instance.Get(PlatformType.Facebook)).FetchUserNameFromFacebook(this.message.Member.FacebookID, fbName => this.facebookName.text = fbName);
        this.facebookName.gameObject.SetActive(true);
      }
      this.levelValue.text = this.message.Member.PlayerLevel.ToString();
      this.joinMessage.text = string.Format("clans/chat/join-request-message".Get((LocalizationSourceData) null, true), this.message.Member.PlayerName);
      this.timestamp.text = this.FormatTimestamp(this.message.Timestamp);
      // Handlers are added on every call. Reusing the item without OnReturned would run each click
      // handler more than once.
      this.acceptButton.ButtonClicked += new Action(this.OnAccept);
      this.declineButton.ButtonClicked += new Action(this.OnDecline);
      this.profileButton.ButtonClicked += new Action(this.OnProfile);
      // Each Reset of the request re-runs Refresh, so the buttons follow the request's current
      // state.
      this.message.Reset += new Action(this.Refresh);
      this.declineButton.SetTargetSound(SoundIDs.CancelButton);
      this.Refresh();
    }

    private void Refresh()
    {
      // Requires the player to be in a clan, and the assert flags a local player who isn't a
      // member.
      ClanMember currentPlayerClanMember = ClanSystem.Instance.PlayerClan.GetCurrentPlayerClanMember();
      Debug.Assert(currentPlayerClanMember != null, "Local member is not part of the clan!");
      this.EnableButtons(!this.message.IsDone && currentPlayerClanMember.CanAcceptJoinRequest());
    }

    private void OnProfile()
    {
      PlayerProfileDialog playerProfileDialog = MonoSingleton<TaltaTix.Dialog.DialogManager>.Instance.Factory.Create<PlayerProfileDialog>();
      playerProfileDialog.SetPlayer(this.message.OwnerID);
      MonoSingleton<TaltaTix.Dialog.DialogManager>.Instance.ShowDialog(playerProfileDialog);
    }

    private void OnAccept()
    {
      this.message.Accept();
      // The buttons are disabled right after the action, before any Reset reports the new state.
      this.EnableButtons(false);
    }

    private void OnDecline()
    {
      this.message.Decline();
      this.EnableButtons(false);
    }

    private void EnableButtons(bool status)
    {
      this.acceptButton.interactable = status;
      this.declineButton.interactable = status;
    }

    /// <summary>
    /// Undoes every subscription made in SetMessageData, including Reset on the bound message.
    /// </summary>
    public override void OnReturned()
    {
      this.acceptButton.ButtonClicked -= new Action(this.OnAccept);
      this.declineButton.ButtonClicked -= new Action(this.OnDecline);
      this.profileButton.ButtonClicked -= new Action(this.OnProfile);
      this.message.Reset -= new Action(this.Refresh);
    }
  }
}
