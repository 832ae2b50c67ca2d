/*
 * Manages one player's hand of card holders plus a preview of the next card, both drawn from a
 * DeckBase. InitCards builds the holders once by replacing placeholders, deals cards into them and
 * subscribes to the player's cancel event. Start then reveals the cards left to right. A selection
 * is held in selectedCard until OnCardConsumed moves the next card into that slot and draws a new
 * next card, or until a matching cancel clears it. Whether a card is clickable depends on the
 * interactable flag, current stamina and whether a selection is pending, and LockInteractability
 * can freeze all of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
	public class CardPanel : MonoBehaviour
	{
		[SerializeField] private CardHolder cardHolderPrefab;
		[SerializeField] private RectTransform[] placeholders;
		[SerializeField] private RectTransform placeholderNext;
		[Tooltip("Delay between cards in second")]
		[SerializeField] private float showCardDelay = 0.1f;

		private Common.CardHolder[] cardHolders;
		private Common.CardHolder cardHolderNext;


		private bool interactable;
		private bool lockInteractability;
		private float stamina;

		private Common.CardHolder selectedCard;
		private DeckBase deck;

		private bool isMyCardPanel;
		private PlayerController player;

		public void InitCards(DeckBase deck, bool isMyCardPanel)
		{
			this.deck = deck;
			this.isMyCardPanel = isMyCardPanel;
			// The panel follows the local controller or the enemy controller, depending on which
			// side it shows.
			this.player = isMyCardPanel ? MonoSingleton<MainGameplayManager>.Instance.MyController : MonoSingleton<MainGameplayManager>.Instance.EnemyController;
			if (isMyCardPanel)
			{
				SoundManager.Instance.Play(SoundIDs.CardLayedout.Path);
			}
			
			
			// Holders are built only on the first call, because CreateCardHolder destroys each
			// placeholder. Later calls reuse the holders and only deal new cards.
			if (cardHolders == null)
			{
				cardHolders = new CardHolder[placeholders.Length];
				for (int i = 0; i < placeholders.Length; i++)
				{
					cardHolders[i] = CreateCardHolder(placeholders[i]);
					// Only the local panel reacts to clicks. The opponent's holders are made
					// non-interactable instead.
					if (isMyCardPanel)
					{

						cardHolders[i].CardClicked += OnCardSelected;
					}
					else
					{
						cardHolders[i].interactable = false;
					}
					// Holders stay hidden until Start's reveal coroutine switches them on one by
					// one.
					cardHolders[i].gameObject.SetActive(false);
				}

				cardHolderNext = CreateCardHolder(placeholderNext);
			}

			// Cards are dealt from the last slot to the first, so the first card drawn lands in
			// the last slot. The next-card preview is drawn after the hand.
			for (int i = placeholders.Length - 1; i >= 0; i--)
			{
				cardHolders[i].SetBattleCard(deck.GenerateCard(), isUpdateVisual: true);
			}

			GenerateNextCard(isUpdateVisual: true);

			selectedCard = null;
			player.CardCancelled += OnCardCancelled;
		}

		private CardHolder CreateCardHolder(RectTransform parent)
		{
			CardHolder cardHolder = Instantiate(cardHolderPrefab);
			RectTransform rectCardHolder = cardHolder.GetComponent<RectTransform>();

			// The holder takes the placeholder's parent, position and scale, and sits one sibling
			// index below it, so it keeps the placeholder's place once the placeholder is
			// destroyed.
			rectCardHolder.SetParent(parent.parent, false);
			rectCardHolder.anchoredPosition = parent.anchoredPosition;
			rectCardHolder.localScale = parent.localScale;
			rectCardHolder.SetSiblingIndex(parent.GetSiblingIndex() - 1);

			Destroy(parent.gameObject);

			return cardHolder;
		}

		public CardHolder GetCardByID(string gameDataID)
		{
			// The assert only reports a missing ID. FindLast returns the last match when IDs
			// repeat, and null when there is none.
			Debug.Assert(Array.Exists(this.cardHolders, (CardHolder holder) => holder.DataCard.ID == gameDataID));
			return Array.FindLast(this.cardHolders, (CardHolder holder) => holder.DataCard.ID == gameDataID);
		}

		public CardHolder[] GetCardHolders()
		{
			return this.cardHolders;
		}

		public void OnCardSelected(CardHolder cardHolder)
		{
			// Only one selection can be pending. A second selection before consume or cancel is
			// ignored.
			Debug.Assert(selectedCard == null, "Select new card while previous card not consumed");
			if (selectedCard != null)
			{
				return;
			}

			selectedCard = cardHolder;

			if (isMyCardPanel)
			{
				MonoSingleton<MainGameplayManager>.Instance.OnCardSelected(cardHolder.PlayerBattleCard);
			}
		}

		public void OnCardConsumed(PlayerBattleCard card)
		{
			Debug.Assert(selectedCard != null, "Selected card is not valid!");
			Debug.Assert(selectedCard.PlayerBattleCard.GameData == card.GameData, $"Selected card doesn't match consumed card! Selecting : {selectedCard.PlayerBattleCard.GameDataID} But consumed {card.GameDataID} Frame {MonoSingleton<MainGameplayManager>.Instance.currentNetworkFrame}");

			// Reset to normal state
			if (cardHolderNext.DataCard != null)
			{
				cardHolderNext.ForcePlayNextCardNormalState();
			}

			if (selectedCard.DataCard != null)
			{
				selectedCard.ForcePlayNormalState();
			}

			SoundManager.Instance.Play(SoundIDs.CardTransition.Path);
			// The consumed slot takes over the next card's data without an immediate visual
			// refresh, and the swap animation presents the change.
			selectedCard.SetBattleCard(cardHolderNext.PlayerBattleCard, isUpdateVisual: false);
			selectedCard.PlaySwapCardAnimation();

			// Clearing the selection first lets a new card be picked. GenerateNextCard with
			// isUpdateVisual false then plays the next-card swap animation.
			selectedCard = null;
			GenerateNextCard(isUpdateVisual: false);
		}

		public void LockInteractability()
		{
			lockInteractability = true;
		}

		public void UnlockInteractability()
		{
			lockInteractability = false;
		}

		public void SetInteractable(bool value)
		{
			// While locked, changes to interactable and stamina are dropped rather than queued.
			// After unlocking, nothing is recomputed until the next call to SetInteractable or
			// OnStaminaUpdate.
			if (lockInteractability)
			{
				return;
			}

			interactable = value;
			UpdateInteractability();
		}

		public void OnStaminaUpdate(float value)
		{
			if (lockInteractability)
			{
				return;
			}

			stamina = value;
			UpdateInteractability();
		}
		public void SetCardHoldersSFX(SoundIDs sound)
		{
			foreach(var cardHolder in cardHolders)
			cardHolder.SetTargetSound(sound);
		}
		public void SelectByCardID(string cardID)
		{
			// Find returns the first holder whose card has this ID.
			var cardHolder = Array.Find(this.cardHolders, cardHolder => cardHolder.PlayerBattleCard.GameDataID == cardID);
			Debug.Assert(cardHolder != null, $"Matched card is null. Maybe card is not in sync anymore, cardID: {cardID}");
			OnCardSelected(cardHolder);
		}

		void Start()
		{
			StartCoroutine(ShowCardAnimationWithDelay(showCardDelay));
			this.cardHolderNext.SetAnimatorNextCard();
		}

		IEnumerator ShowCardAnimationWithDelay(float delay)
		{
			// Cards are ordered by world x, so they reveal left to right whatever their order in
			// the array, with `delay` seconds between each.
			var sortedCards = this.cardHolders.OrderBy((x) => x.gameObject.transform.position.x);
			foreach (CardHolder card in sortedCards)
			{
				card.gameObject.SetActive(true);
				card.SetAnimatorBattleCard();
				yield return new WaitForSeconds(delay);
			}
		}

		private void OnCardCancelled(string gameDataCardID)
		{
			// A cancel only clears the pending selection when it names that same card.
			if (selectedCard != null && selectedCard.PlayerBattleCard != null && selectedCard.PlayerBattleCard.GameDataID == gameDataCardID)
			{
				selectedCard = null;
			}
		}

		private void UpdateInteractability()
		{
			if (lockInteractability)
			{
				return;
			}

			for (int i = 0; i < cardHolders.Length; i++)
			{
				// A card is playable only when its cost is strictly below stamina, so cost 3 with
				// stamina 3 is not playable. During a replay no holder is ever clickable.
				bool cardInteractability = interactable && selectedCard == null && cardHolders[i].PlayerBattleCard.BattleStaminaCost < stamina;
				// The cooldown fill is stamina divided by cost (stamina 1.5 with cost 3 gives
				// 0.5). It is forced to 0 when the panel is not interactable.
				cardHolders[i].SetCoolDown(stamina / cardHolders[i].PlayerBattleCard.BattleStaminaCost);

				if (!interactable)
					cardHolders[i].SetCoolDown(0);

				cardHolders[i].interactable = cardInteractability && !ReplayManager.Instance.IsReplaying;
			}
		}

		private void GenerateNextCard(bool isUpdateVisual)
		{
			PlayerBattleCard newCard = deck.GenerateCard();
			cardHolderNext.SetBattleCard(newCard, isUpdateVisual);
			// The next-card preview can never be clicked.
			cardHolderNext.interactable = false;

			if (!isUpdateVisual)
			{
				cardHolderNext.PlaySwapNextCardAnimation();
			}
		}

		void OnDestroy()
		{
			// Removes the handler added in InitCards so the player's event no longer points at a
			// destroyed panel.
			if (player != null)
			{
				player.CardCancelled -= OnCardCancelled;
			}
		}
	}
}
