/*
 * Shows the rewards of one opened loot box and lets the player open the next box or leave. Init
 * builds one reward item per currency, equipment, card and duplicate card. Start then runs
 * AnimationSequence, which plays each item's show-up in turn, all reward animations at once, an
 * optional one-time popup and the conversion of duplicates to soft currency. Finally it reveals
 * the buttons and top bar and raises RewardAnimationFinish. Each wait in the sequence is on the
 * shared trigger, which animation callbacks finish and the sequence rearms with Reset.
 */
namespace TaltaTix.Hope.UI.LootBox
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using Common;
	using TaltaTix.Hope.LootBox;
	using UserAuthentication;
	using UI.MainMenu;
	using Battle;
	using Utilities;
	using Dialog;

	public class LootBoxRewardDialog : BaseLootBoxDialog
	{
		/// <summary>
		/// PlayerPrefs key; once it holds 1, the duplicate popup is no longer shown on this device.
		/// </summary>
		private const string isShownConvertToCurrencyPopupKey = "ShownConvertToCurrencyPopup";

		[SerializeField]
		private TaltaTix.Utilities.PrefabPlaceholder topBarPlaceHolder = null;

		[SerializeField]
		private RewardItem rewardItemPrefab = null;
		[SerializeField]
		private Transform rewardItemContent = null;

		[SerializeField]
		private HopeButton nextButton = null;
		[SerializeField]
		private HopeButton doneButton = null;
		[SerializeField]
		private BuyMoreButton buyMoreButton = null;
		[SerializeField]
		private UINotificationController notificationController = null;
		[SerializeField]
		private GameObject buttonPanel = null;

		/// <summary>
		/// Counts finished reward animations; the sequence resumes when this equals
		/// allRewardItems.Count.
		/// </summary>
		private int shownRewardCount;
		/// <summary>
		/// Counts finished conversion animations except the last; see
		/// OnAnimationConverToCurrencyDone.
		/// </summary>
		private int convertRewardCount;
		/// <summary>
		/// Index in LootBoxManager's box list of the box just opened, reused as the next box to
		/// open.
		/// </summary>
		private int openedIndex;
		private TopBar topBar;

		private List<RewardItem> allRewardItems = new List<RewardItem>();
		private List<RewardItem> itemRewardsConverted = new List<RewardItem>();
		private YieldTrigger trigger = new YieldTrigger();

		public event Action RewardAnimationFinish;

		private void Start()
		{
			// The top bar is created hidden and shown only when the animation sequence ends.
			this.topBar = this.topBarPlaceHolder.Instantiate<TopBar>();
			this.topBar.gameObject.SetActive(false);

			// Unsubscribed again in OnInactive.
			PlayerManagement.CurrentPlayer.Data.UserDataChanged += this.notificationController.UpdateNotifications;

			StartCoroutine(AnimationSequence());
		}

		/// <summary>
		/// Creates the items that AnimationSequence iterates after its end-of-frame wait. The
		/// button panel stays hidden until that sequence completes. Each call also subscribes the
		/// two button handlers.
		/// </summary>
		public void Init(int openedIndex, OpenLootBoxModel openLootBoxModel)
		{
			this.openedIndex = openedIndex;
			this.nextButton.ButtonClicked += OnClickNextButton;
			this.doneButton.ButtonClicked += OnClickDoneButton;
			RefreshButtonsState();

			// A currency gets an item only when its amount is above zero.
			if (openLootBoxModel.SoftCurrency > 0)
			{
				this.CreateUIReward().InitCurrency(
						openLootBoxModel.SoftCurrency,
						CurrencyID.SoftCurrency);
			}

			if (openLootBoxModel.HardCurrency > 0)
			{
				this.CreateUIReward().InitCurrency(
						openLootBoxModel.HardCurrency,
						CurrencyID.HardCurrency);
			}

			foreach (PlayerEquipment playerEquipment in openLootBoxModel.Equipments)
			{
				RewardItem rewardItem = this.CreateUIReward();
				rewardItem.InitRewardItem(playerEquipment, 1);
				rewardItem.SetNewIcon(
						openLootBoxModel.NewEquipmentWeaponIDs.Contains(playerEquipment.GameDataID));
			}

			foreach (PlayerCard playerCard in openLootBoxModel.CardRewards)
			{
				RewardItem rewardItem = this.CreateUIReward();
				rewardItem.InitRewardItem(playerCard, playerCard.Amount);
				rewardItem.SetNewIcon(
						openLootBoxModel.NewCardIDs.Contains(playerCard.GameDataID));
			}

			// Duplicates go into both lists: they animate with the other rewards, then turn into
			// their soft currency amount in the last phase.
			foreach (LootBoxSoftCurrencyDuplicate cardDuplicate in openLootBoxModel.SoftCurrencyDuplicates)
			{
				RewardItem rewardItem = this.CreateUIReward();
				PlayerCard card = PlayerManagement.CurrentPlayer.CardManager.Inventory.GetCard(
						cardDuplicate.CardGameDataID);
				rewardItem.InitRewardItem(card, cardDuplicate.CardAmountExceeded);
				rewardItem.ConvertToCurrency(cardDuplicate.SoftCurrency, CurrencyID.SoftCurrency);
				this.itemRewardsConverted.Add(rewardItem);
			}

			this.buttonPanel.SetActive(false);
		}

		/// <summary>
		/// Searches cards or equipment by game data ID; items whose PlayerCard or PlayerEquipment
		/// is null never match, and null is returned when nothing matches.
		/// </summary>
		public RewardItem GetRewardItemForTutorial(string gameDataID, bool isCard)
		{
			RewardItem playerRewardItem = null;
			if (isCard)
			{
				playerRewardItem = allRewardItems.Find(
					delegate (RewardItem element)
					{
						return element.PlayerCard != null && element.PlayerCard.GameDataID == gameDataID;
					});
			}
			else
			{
				playerRewardItem = allRewardItems.Find(
				delegate (RewardItem element)
				{
					return element.PlayerEquipment != null && element.PlayerEquipment.GameDataID == gameDataID;
				});
			}

			Debug.Assert(playerRewardItem != null, "Reward not found");
			return playerRewardItem;
		}

		public HopeButton GetDoneButton()
		{
			return doneButton;
		}

		protected override void OnActive()
		{
			base.OnActive();
			RefreshButtonsState();
			this.notificationController.UpdateNotifications();
		}

		protected override void OnInactive()
		{
			base.OnInactive();
			PlayerManagement.CurrentPlayer.Data.UserDataChanged -= this.notificationController.UpdateNotifications;
		}

		private void RefreshButtonsState()
		{
			// With boxes left the player can open the next one; otherwise Buy More takes that
			// button's place.
			bool hasLootBox = LootBoxManager.Instance.PlayerLootBoxes.Count > 0;

			this.nextButton.gameObject.SetActive(hasLootBox);
			this.buyMoreButton.gameObject.SetActive(!hasLootBox);
		}

		private RewardItem CreateUIReward()
		{
			// Items stay non-interactable until the animation sequence ends.
			RewardItem reward = UnityEngine.Object.Instantiate(this.rewardItemPrefab);
			// Passing false keeps the item's local layout values under the content parent.
			reward.gameObject.transform.SetParent(this.rewardItemContent, false);
			reward.interactable = false;
			this.allRewardItems.Add(reward);

			return reward;
		}

		private void OnClickNextButton()
		{
			Debug.Assert(LootBoxManager.Instance.PlayerLootBoxes.Count > 0,
					"Player imposible to press open next if inventory is empty");

			if (this.CheckInventorySlot())
			{
				LoadingOverlay.ShowLoading(true);
				// Wraps to the first box when openedIndex is past the end, e.g. index 3 with three
				// boxes left opens index 0.
				int nextIndex = openedIndex;
				if (this.openedIndex >= LootBoxManager.Instance.PlayerLootBoxes.Count)
				{
					nextIndex = 0;
				}

				LootBoxManager.Instance.OpenLootBox(
						LootBoxManager.Instance.PlayerLootBoxes[nextIndex].LootBoxDatabaseID,
						OpenLootBoxResponse);
			}
		}

		private void OnClickDoneButton()
		{
			// The page sound is tied to DialogClosed, so it plays once this dialog has closed.
			DialogClosed += dialog =>
			{
				TaltaTix.Sound.SoundManager.Instance.Play(Sound.SoundIDs.PageBackward.Path, false, 1);
			};

			Close();

			// After this dialog closes, a LootBoxDialog now on top is closed as well.
			var lootBoxDialog = DialogManager.Instance.GetTopDialog() as LootBoxDialog;
			if (lootBoxDialog != null)
				lootBoxDialog.Close();
		}

		private IEnumerator AnimationSequence()
		{
			yield return new WaitForEndOfFrame();

			// Rearms the trigger so the next yield waits for a Finish call from a callback.
			this.trigger.Reset(float.MaxValue);

			foreach (RewardItem item in allRewardItems)
			{
				item.ShowUpAnimationFinished += OnAnimationShowUpDone;
				item.PlayAnimationShowUp();
				TaltaTix.Sound.SoundManager.Instance.Play(Sound.SoundIDs.LootBoxItemRecieved.Path, false, 1);
				// One item at a time: OnAnimationShowUpDone unsubscribes itself and finishes the
				// trigger, so the next item starts only after this one is shown.
				yield return this.trigger;
				this.trigger.Reset(float.MaxValue);
			}

			// Reward animations start together; OnAnimationRewardDone finishes the trigger only
			// after every item has reported.
			foreach (RewardItem item in allRewardItems)
			{
				item.RewardAnimationFinished += OnAnimationRewardDone;
				item.PlayAnimationReward();
			}

			yield return this.trigger;
			this.trigger.Reset(float.MaxValue);

			if (itemRewardsConverted.Count > 0)
			{
				// Show max duplicate card popup/dialog before converting the card to currency
				if (PlayerPrefs.GetInt(isShownConvertToCurrencyPopupKey, 0) == 0)
				{
					// The popup's confirm callback stores the flag and finishes the trigger, so
					// conversions wait until the player dismisses it.
					ShowMaxDuplicateCardPopup();
					yield return this.trigger;
					this.trigger.Reset(float.MaxValue);
				}

				foreach (RewardItem item in itemRewardsConverted)
				{
					item.ConvertingToCurrencyAnimationFinished += OnAnimationConverToCurrencyDone;
					item.PlayAnimationConvertedToCurrency();
				}

				yield return this.trigger;
			}

			buttonPanel.SetActive(true);
			topBar.gameObject.SetActive(true);

			foreach (RewardItem item in allRewardItems)
			{
				item.interactable = true;
			}

			RewardAnimationFinish?.Invoke();
		}

		private void ShowMaxDuplicateCardPopup()
		{
            // The soft currency's localized name fills the placeholder in the message format.
            string sofCurrencyName = TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataCurrencyByID(CurrencyID.SoftCurrency).LocalizationName.Get();
			string title = "lootbox/max-card-duplicate-dialog/title".Get();
			string message = "lootbox/max-card-duplicate-dialog/message".Get();

			HopeDialogHelper.ShowMessage(title, string.Format(message, sofCurrencyName), delegate ()
			{
				PlayerPrefs.SetInt(isShownConvertToCurrencyPopupKey, 1);
				trigger.Finish();
			});
		}

		private void OnAnimationRewardDone(RewardItem rewardItem)
		{
			this.shownRewardCount++;
			// Equality, not greater-or-equal, so the trigger is finished once, when the last
			// animation reports.
			if (this.shownRewardCount == this.allRewardItems.Count)
			{
				this.trigger.Finish();
			}
		}

		private void OnAnimationShowUpDone(RewardItem rewardItem)
		{
			rewardItem.ShowUpAnimationFinished -= OnAnimationShowUpDone;
			this.trigger.Finish();
		}

		/// <summary>
		/// With three converted items, calls one and two raise the count to 1 and 2, and call three
		/// sees 2 &gt;= 2 and finishes the trigger.
		/// </summary>
		private void OnAnimationConverToCurrencyDone()
		{
			// we have to count for convert to currency if we want to wait the animation done before changing scene
			if (convertRewardCount >= itemRewardsConverted.Count - 1)
			{
				this.trigger.Finish();
				return;
			}

			convertRewardCount++;
		}
	}
}
