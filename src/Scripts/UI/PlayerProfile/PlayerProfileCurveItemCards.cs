/*
 * A row of card holders whose count is fixed when Awake runs. SetCards places the given cards into
 * the first holders in order and hides their detail view. PlayerProfileDialog uses
 * GetHoldersAmount to split a preset's cards across rows.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TaltaTix.Utilities.Inspector;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.PlayerProfile
{
	public class PlayerProfileCurveItemCards : MonoBehaviour
	{
		[SerializeField]
		private CardHolder cardHolderPrefab;

		[SerializeField]
		private int cardsInRow = 4;

		private Dictionary<int, CardHolder> cardHolders = new Dictionary<int, CardHolder>();
		private CardHolder[] holders;

		private void Awake()
		{
			// Holders are created once here, so changing cardsInRow later does not change how many
			// exist.
			holders = new CardHolder[cardsInRow];

			for (int i = 0; i < cardsInRow; i++)
			{
				holders[i] = Instantiate<CardHolder>(cardHolderPrefab);
				holders[i].transform.SetParent(transform, false);
			}
		}

		public void SetCards(List<PlayerCard> cards)
		{
			// Setting up empty slots first
			int size = cards.Count;
			for (int k = 0; k < holders.Length; k++)
			{
				// Only holders that will receive a card are touched here; holders past the card
				// count keep whatever state they already had.
				if (k<size)
				{					
					holders[k].DisplayEmptySlotMessage(k<size);
				}
			}
			
			// Setting up cards
			for (int i = 0; i < size; i++)
			{
				CardHolder cardHolder = holders[i];
				cardHolder.SetCard(cards[i]);
				cardHolder.HideCardDetail();
			}
		}

		public int GetHoldersAmount()
		{
			// Equal to holders.Length once Awake has run.
			return cardsInRow;
		}
	}
}
