/*
 * Shows one pending join request as a pooled row with the player's name, level and localized
 * labels, and lets a clan member accept or reject it. Each button sends the decision to the clan
 * under a loading overlay. Only a successful response updates the local request and raises
 * RequestValidated, so the owning dialog can rebuild its list. A failure shows a localized error
 * and leaves the row in place.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Pooling;
using TaltaTix.Hope.Clans;
using TaltaTix.Backend;
using TaltaTix.Hope.UI.Common;

namespace TaltaTix.Hope.UI.Clans
{
	public class ClanMemberRequestElement : PoolObject
	{
		/// <summary>
		/// Raised with this row after a successful accept or decline, never on failure.
		/// </summary>
		public event Action<ClanMemberRequestElement> RequestValidated;

		[SerializeField, NotNull]
		private Text levelTitleText;

		[SerializeField, NotNull]
		private Text levelValueText;

		[SerializeField, NotNull]
		private Text playerNameText;

		[SerializeField, NotNull]
		private Text descriptionText;

		[SerializeField, NotNull]
		private HopeButton acceptButton;

		[SerializeField, NotNull]
		private HopeButton rejectButton;

		private Clan clan;
		private JoinRequestEvent joinRequest;

		public void Init(Clan clan, JoinRequestEvent joinRequest)
		{
			Debug.Assert(clan != null, "Clan cannot be null");
			Debug.Assert(joinRequest != null, "Join Request cannot be null");

			this.clan = clan;
			this.joinRequest = joinRequest;

			SetPlayerNameText(joinRequest.Member.PlayerName);
			SetLevelTitleText(LocalizationKeyExtension.Get("common/misc/level", null, true));
			SetPlayerLevelText(joinRequest.Member.PlayerLevel);
			SetDescriptionText(LocalizationKeyExtension.Get("clans/clan-member-request-element/description", null, true));

			// A pooled row is initialised again each time it is rented.
			acceptButton.ButtonClicked -= OnAcceptButtonClicked;
			rejectButton.ButtonClicked -= OnRejectButtonClicked;
			acceptButton.ButtonClicked += OnAcceptButtonClicked;
			rejectButton.ButtonClicked += OnRejectButtonClicked;
		}

		private void SetPlayerNameText(string name)
		{
			playerNameText.text = name;
		}

		private void SetDescriptionText(string text)
		{
			descriptionText.text = text;
		}

		private void SetLevelTitleText(string text)
		{
			levelTitleText.text = text;
		}

		private void SetPlayerLevelText(string level)
		{
			levelValueText.text = level.ToString();
		}
		private void OnAcceptButtonClicked()
		{
			LoadingOverlay.ShowLoading(true);

			clan.AcceptJoinRequest(joinRequest.Member.PlayerID, (Response result) => {
				// The overlay is closed on both outcomes before the result is checked.
				LoadingOverlay.LoadingFinish();
				if (result.IsSuccess)
				{
					// The local request is marked only after the server confirms, so a failed call
					// leaves it unchanged and the button can be pressed again.
					joinRequest.Accept();
					RequestValidated?.Invoke(this);
				}
				else
				{
					HopeDialogHelper.ShowMessage(LocalizationKeyExtension.Get("clans/accept-join-request/error-title", null, true), LocalizationKeyExtension.Get("clans/accept-join-request/error-message", null, true));
				}
			});
		}

		private void OnRejectButtonClicked()
		{
			LoadingOverlay.ShowLoading(true);

			clan.DeclineJoinRequest(joinRequest.Member.PlayerID, (Response result) => {
				LoadingOverlay.LoadingFinish();
				if (result.IsSuccess)
				{
					joinRequest.Decline();
					// The same event serves both decisions, so the dialog rebuilds its list the
					// same way after a decline as after an accept.
					RequestValidated?.Invoke(this);
				}
				else
				{
					HopeDialogHelper.ShowMessage(LocalizationKeyExtension.Get("clans/decline-join-request/error-title", null, true), LocalizationKeyExtension.Get("clans/decline-join-request/error-message", null, true));
				}
			});
		}
	}
}
