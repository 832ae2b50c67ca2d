/*
 * Shows a clan's friendly match as one of two panels: one for making a request, or a waiting
 * panel. The waiting panel shows the request owner's name, a countdown, a progress bar and either
 * a cancel button for one's own request or a battle button for another member's. The display state
 * comes from whether the clan's friendly match has a pending request. On the waiting path, a
 * coroutine polls each frame until the request object exists, then fills the panel and starts the
 * countdown. A CountdownTimer made in Awake and ticked in Update drives the timer text and bar;
 * when it finishes, it clears the match and recomputes the state. Init must run first, since it
 * caches the clan and its match.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.UI;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;

namespace TaltaTix.Hope.UI.Clans
{
	public class FriendlyMatchPanel : MonoBehaviour
	{
		public enum FriendlyMatchDisplayState
		{
			Available,
			InProgress
		}

		[SerializeField, NotNull]
		private HopeButton cancelButton;

		[SerializeField, NotNull]
		private HopeButton battleButton;

		[SerializeField, NotNull]
		private HopeButton requestButton;

		[SerializeField, NotNull]
		private Text playerNameText;

		[SerializeField, NotNull]
		private Text waitingInfoText;

		[SerializeField, NotNull]
		private Text waitingTimerText;

		[SerializeField, NotNull]
		private GameObject requestAvailablePanel;

		[SerializeField, NotNull]
		private GameObject requestInProgressPanel;

		[SerializeField, NotNull]
		private TAProgressBar progressBar;

		private bool isCurrentPlayer;
		private Clan clan;
		/// <summary>
		/// Cached from clan.FriendlyMatch in Init and used by the timer, the coroutine and the
		/// button handlers. UpdateCurrentDisplayState instead reads clan.FriendlyMatch afresh and
		/// treats null as Available.
		/// </summary>
		private FriendlyMatch friendlyMatch;
		private CountdownTimer countdownTimer;
		private FriendlyMatchDisplayState currentDisplayState = FriendlyMatchDisplayState.Available;

		public bool IsInitialized
		{
			get;
			private set;
		}

		public void Init(Clan clan)
		{
			Debug.Assert(clan != null, "Clan cannot be null");

			this.clan = clan;
			this.friendlyMatch = clan.FriendlyMatch;

			// Unsubscribing first keeps one handler per button when Init runs more than once.
			UnsubscribeButtonClickedEvent();
			SubscribeButtonsClickedEvent();

			cancelButton.SetTargetSound(SoundIDs.CancelButton);
			battleButton.SetTargetSound(SoundIDs.Confirm);

			UpdateCurrentDisplayState();

			IsInitialized = true;
		}

		public void UpdateCurrentDisplayState()
		{
			currentDisplayState = (clan.FriendlyMatch != null && clan.FriendlyMatch.HasPendingRequest()) ? FriendlyMatchDisplayState.InProgress : FriendlyMatchDisplayState.Available;
			SetDisplay();
		}

		public void HideButtons(bool hide)
		{
			// Both panels follow the same flag, unlike SetDisplay, which shows exactly one of
			// them.
			requestAvailablePanel.SetActive(!hide);
			requestInProgressPanel.SetActive(!hide);
		}

		private void Awake()
		{
			countdownTimer = new CountdownTimer();
			countdownTimer.TimeUpdated += OnTimeUpdated;
			countdownTimer.TimerFinished += OnTimerFinished;
		}

		private void OnTimeUpdated(System.TimeSpan remainingTime)
		{
			SetTimerText(remainingTime);
			// Moves the bar from its current value to the remaining seconds, so a bar started at
			// 45 shows 30 fifteen seconds later.
			progressBar.SetValueWithAnimation(progressBar.value, (float)remainingTime.TotalSeconds, 0, 0);
		}

		private void OnTimerFinished()
		{
			// Read before CleanUp and the state refresh, so it reflects the request as it stood
			// when the timer ran out; the timeout is logged only for the current player's own
			// request.
			bool isCurrentPlayerRequest = friendlyMatch.HasPendingRequest() && friendlyMatch.PendingRequest.IsSentByCurrentPlayer();

			SetTimerText(TimeSpan.Zero);
			friendlyMatch.CleanUp();
			UpdateCurrentDisplayState();

			if (isCurrentPlayerRequest)
			{
				MonoSingleton<HopeAnalytics>.Instance.Clan.LogFriendlyMatchTimeout(clan.Data.ID);
			}
		}

		private void SetTimerProgress()
		{
			// The bar and the countdown both start from the time left now, not the full request
			// length. Restarting after a failed battle or cancel therefore resumes where the match
			// stands.
			float totalDuration = (float)friendlyMatch.GetRemainingTime().TotalSeconds;
			progressBar.Init(totalDuration, 0, totalDuration);
			progressBar.gameObject.SetActive(true);
			countdownTimer.StartCountdown(friendlyMatch.GetRemainingTime());
		}

		private void SetDisplay()
		{
			if (currentDisplayState == FriendlyMatchDisplayState.Available)
			{
				requestAvailablePanel.SetActive(true);
				requestInProgressPanel.SetActive(false);
			}
			else // Request in Progress Panel
			{
				requestAvailablePanel.SetActive(false);
				requestInProgressPanel.SetActive(true);

				// Hack to get around LayoutGroup misplacement issue with ProgressBar/TAToggle element
				// Hide progress info here and render more after we retrieve Response for friendlyMatch.PendingRequest
				progressBar.gameObject.SetActive(false);
				waitingTimerText.text = string.Empty;

				StartCoroutine(SetDisplayRoutine());
			}
		}

		private void Update()
		{
			countdownTimer.UpdateTimer();
		}

		private IEnumerator SetDisplayRoutine()
		{
			// Yields one frame at a time until PendingRequest is set, so the fields read below are
			// never taken from a null request.
			while (friendlyMatch.PendingRequest == null)
			{
				yield return null;
			}

			// The viewer owns the request when its OwnerID matches the current player's ID; this
			// choice picks the cancel button and the "you" label.
			isCurrentPlayer = (friendlyMatch.PendingRequest.OwnerID == CurrentPlayer.Profile.PlayerId);

			SetDisplayInfo();
			SetButtonDisplay();
			SetTimerProgress();
		}

		private void SetDisplayInfo()
		{
			string name = string.Empty;

			// When the request carries no owner name, the name is taken from the clan's member
			// list by owner ID.
			if (string.IsNullOrEmpty(friendlyMatch.PendingRequest.OwnerName))
			{
				ClanMember friendlyMatchOwner = clan.GetMemberByID(friendlyMatch.PendingRequest.OwnerID);
				name = friendlyMatchOwner.Data.PlayerName;
			}
			else
			{
				name = friendlyMatch.PendingRequest.OwnerName;
			}

			name = isCurrentPlayer ? LocalizationKeyExtension.Get("common/misc/you", null, true) : name;
			SetPlayerNameText(name);
			SetWaitingInfoText(LocalizationKeyExtension.Get("clans/friendly-sparring/waiting-message", null, true));
		}

		private void SetButtonDisplay()
		{
			cancelButton.gameObject.SetActive(isCurrentPlayer);
			// Exactly one of the two buttons is shown: cancel for the owner, battle for everyone
			// else.
			battleButton.gameObject.SetActive(!isCurrentPlayer);
		}

		private void SetPlayerNameText(string name)
		{
			playerNameText.text = name;
		}

		private void SetWaitingInfoText(string text)
		{
			waitingInfoText.text = text;
		}

		private void SetTimerText(TimeSpan remainingTime)
		{
			waitingTimerText.text = TimeFormat.Format(remainingTime, TimeFormat.Component.Auto, TimeFormat.Component.Second);
		}

		private void OnDestroy()
		{
			UnsubscribeButtonClickedEvent();
		}

		private void OnRequestButtonClicked()
		{
			if (!clan.FriendlyMatch.HasPendingRequest())
			{
				clan.FriendlyMatch.RequestMatch();
				// The panel switches to waiting at once, without a result from RequestMatch; the
				// coroutine started in SetDisplay fills it once the request exists.
				currentDisplayState = FriendlyMatchDisplayState.InProgress;
				SetDisplay();
			}
		}

		private void OnBattleButtonClicked()
		{
			// stop countdown timer to prevent fetch result can't return in-time
			countdownTimer.Stop();
			HideButtons(true);

			LoadingOverlay.ShowLoading(true);
			friendlyMatch.AcceptFriendlyMatchRequest(CurrentPlayer.PresetManager.ActivePresetID, result => {
				// Only the failure path calls LoadingFinish here. It restores the countdown and
				// buttons only while the request is still pending with time left.
				if (!result)
				{
					// Just in case of exception, make sure player is able to continue countdown and making match request
					if (friendlyMatch.HasPendingRequest() && friendlyMatch.GetRemainingTime().TotalSeconds > 0)
					{
						SetTimerProgress(); // This function will restart count down timer from remaining time
						HideButtons(false);
					}

					LoadingOverlay.LoadingFinish();
				}
			});
		}

		private void OnCancelButtonClicked()
		{
			Debug.Assert(friendlyMatch.HasPendingRequest(), "Pending Quest is missing");

			// stop countdown timer to prevent fetch result can't return in-time
			countdownTimer.Stop();
			friendlyMatch.CancelRequest(cancelResult => {
				if (cancelResult)
				{
					// On a successful cancel the panel returns to the request state without
					// re-reading the match.
					currentDisplayState = FriendlyMatchDisplayState.Available;
					SetDisplay();
				}
				else
				{
					// Restart Timer to update remaining time
					SetTimerProgress();
				}
			});
		}

		private void SubscribeButtonsClickedEvent()
		{
			requestButton.ButtonClicked += OnRequestButtonClicked;
			battleButton.ButtonClicked += OnBattleButtonClicked;
			cancelButton.ButtonClicked += OnCancelButtonClicked;
		}

		private void UnsubscribeButtonClickedEvent()
		{
			requestButton.ButtonClicked -= OnRequestButtonClicked;
			battleButton.ButtonClicked -= OnBattleButtonClicked;
			cancelButton.ButtonClicked -= OnCancelButtonClicked;
		}
	}
}
