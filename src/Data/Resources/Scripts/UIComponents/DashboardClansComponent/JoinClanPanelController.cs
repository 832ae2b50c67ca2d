/*
 * Drives the join and cancel-request buttons on a clan panel for a player who is not a member.
 * Init chooses the visible button from whether the player already has a pending request to this
 * clan. Each click passes through a confirmation, a loading overlay and the clan's join or cancel
 * call, and the result decides which button shows next. A direct join is reported through
 * JoinedClan with the clan ID.
 */
using System;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Requests;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans
{
  public class JoinClanPanelController : MonoBehaviour
  {
    [SerializeField]
    [TaltaTix.Utilities.Inspector.NotNull]
    private HopeButton joinClanRequestButton;
    [SerializeField]
    [TaltaTix.Utilities.Inspector.NotNull]
    private HopeButton cancelJoinClanRequestButton;
    private Clan clan;

    public event Action<string> JoinedClan;

    public void Init(Clan clan, bool isClanMember)
    {
      // For a member nothing is set up: no clan is stored and the buttons keep their current
      // state.
      if (isClanMember)
        return;
      Debug.Assert(clan != null, "Clan should not be null initializing JoinClanPanelController");
      this.clan = clan;
      // A pending request shows only the cancel button. Otherwise only the join button shows.
      if (CurrentPlayer.Data.HaveActiveRequestToJoinClan(clan.Data.ID))
      {
        this.HideJoinButton();
        this.DisplayCancelButton();
      }
      else
      {
        this.DisplayJoinButton();
        this.HideCancelButton();
      }
    }

    public void HideButtons(bool hide)
    {
      this.joinClanRequestButton.gameObject.SetActive(!hide);
      this.cancelJoinClanRequestButton.gameObject.SetActive(!hide);
    }

    private void Awake()
    {
      this.joinClanRequestButton.ButtonClicked += new Action(this.OnJoinButtonClicked);
      this.cancelJoinClanRequestButton.ButtonClicked += new Action(this.OnClickedCancelButton);
    }

    private void DisplayCancelButton()
    {
      this.cancelJoinClanRequestButton.gameObject.SetActive(true);
    }

    private void HideCancelButton()
    {
      this.cancelJoinClanRequestButton.gameObject.SetActive(false);
    }

    private void DisplayJoinButton()
    {
      this.joinClanRequestButton.gameObject.SetActive(true);
    }

    private void HideJoinButton()
    {
      this.joinClanRequestButton.gameObject.SetActive(false);
    }

    private void OnJoinButtonClicked()
    {
      // Shared create-and-join conditions are checked first, and the click ends silently if they
      // fail.
      if (!ClanSystem.Instance.CheckCreateAndJoinClanCommonConditions())
        return;
      // The rating is checked locally, before any request. For example, a rating of 1200 against a
      // required 1500 shows the error and sends nothing.
      if (CurrentPlayer.Profile.PVPRating < this.clan.Data.PvpRatingRequired)
      {
        HopeDialogHelper.ShowMessage("clans/common/error/failed-to-join-clan".Get((LocalizationSourceData) null, true), "clans/common/error/not-enough-rating-to-join".Get((LocalizationSourceData) null, true), null);
      }
      else
      {
        // The join button stays hidden while the confirmation is open. It comes back if the player
        // declines or the request fails.
        this.HideJoinButton();
        string title = string.Empty;
        string message = string.Empty;
        // Clan types other than Open and Request leave the title and message empty.
        switch (this.clan.Data.Type)
        {
          case ClanType.Open:
            title = "clans/common/join-message-title".Get((LocalizationSourceData) null, true);
            message = "clans/common/join-message".Get((LocalizationSourceData) null, true);
            break;
          case ClanType.Request:
            title = "clans/common/join-request-title".Get((LocalizationSourceData) null, true);
            message = "clans/common/join-request-message".Get((LocalizationSourceData) null, true);
            break;
        }
        HopeDialogHelper.ShowConfirmation(title, message, result =>
        {
          if (result)
          {
            LoadingOverlay.ShowLoading(true);
            this.clan.JoinRequest((status, errorMessage) =>
            {
              switch (status)
              {
                // After a direct join the join button stays hidden, and listeners receive the clan
                // ID if any are subscribed.
                case JoinClanRequestResult.ResultStatus.Joined:
                  if (this.JoinedClan == null)
                    break;
                  this.JoinedClan(this.clan.Data.ID);
                  break;
                // A request that was sent but not yet accepted switches the panel to the cancel
                // button.
                case JoinClanRequestResult.ResultStatus.Sent:
                  this.DisplayCancelButton();
                  LoadingOverlay.LoadingFinish();
                  break;
                // Any other status shows the returned error message and offers the join button
                // again.
                default:
                  HopeDialogHelper.ShowMessage("clans/common/error/unable-to-join-clan".Get((LocalizationSourceData) null, true), errorMessage, null);
                  this.DisplayJoinButton();
                  break;
              }
              // The overlay is closed for every status.
              LoadingOverlay.LoadingFinish();
            });
          }
          else
            this.DisplayJoinButton();
        });
      }
    }

    private void OnClickedCancelButton()
    {
      HopeDialogHelper.ShowConfirmation("clans/clan-info-dialog/cancel-request".Get((LocalizationSourceData) null, true), "clans/clan-info-dialog/cancel-request-message".Get((LocalizationSourceData) null, true), result =>
      {
        if (!result)
          return;
        LoadingOverlay.ShowLoading(true);
        // On success the panel swaps back to the join button. On failure the error is shown and
        // the cancel button stays.
        this.clan.CancelJoinRequest(response =>
        {
          if (response.IsSuccess)
          {
            this.HideCancelButton();
            this.DisplayJoinButton();
          }
          else
            HopeDialogHelper.ShowResponseError(response, null);
          LoadingOverlay.LoadingFinish();
        });
      });
    }
  }
}
