/*
 * Lists the player's own cards that pass IsCardInCollection, caches them sorted, and binds them to
 * holders by index through SetCard, relaying holder clicks as CardClicked. By default, a card is
 * listed if the preset can use it and it is not already in the preset. Init(CardPresetPanel) must
 * run first, because the filter reads the preset through presetPanel, and Init may run only once.
 * OnPresetUpdated rebuilds and re-sorts the cache, and OnSortTypeChanged re-sorts it in place.
 * Subclasses change the filter, the source list or the holder state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.CardManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.UI.CardManagement
{
    /// <summary>
    /// Common base card panel for unlocked cards.
    /// </summary>
    public class CardsPanel : BaseCardsPanel
    {
        /// <summary>
        /// Notify from CardsPanel when a new card was clicked.
        /// </summary>
		public event Action<CardHolder> CardClicked;

		#region Private
		/// <summary>
		/// Only Rarity and Level have entries, so any other sort type makes the lookup throw
		/// KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<SortLoopButton.SortType, Comparison<PlayerCard>> sortFunctions = new Dictionary<SortLoopButton.SortType, Comparison<PlayerCard>>
		{
			{SortLoopButton.SortType.Rarity, SortByRarity},
			{SortLoopButton.SortType.Level, SortByLevel},
		};

		private CardPresetPanel presetPanel;
		private bool isInitialized;
		private List<PlayerCard> cards;
        #endregion

        protected virtual bool IsCardInteractionAllowed { get { return true; } }
        /// <summary>
        /// This reads presetPanel, so it throws until Init(CardPresetPanel) has set it.
        /// </summary>
        protected CardPreset Preset { get { return presetPanel.Preset; } }

        #region Setups
        /// <summary>
        /// Re-init card panel for new data
        /// </summary>
        /// <param name="presetPanel">Panel for a specific preset</param>
        public void Init(CardPresetPanel presetPanel)
        {
            Debug.Assert(presetPanel.Preset != null, "Preset panel needed to have preset setted");

            this.presetPanel = presetPanel;

			// Sorting is always requested here, using the sort button's current type.
			Init(true);
        }

        /// <summary>
        /// Init card panel for normal scenario
        /// This will be call by GameDataCardsPanel, which we need to display both preset and gameDataCard
        /// </summary>
        /// <param name="shouldSortCards">Should sort card after loading</param>
        public void Init(bool shouldSortCards = false)
        {
            // Only the assert enforces the one-time rule; in builds without asserts a second call
            // just reloads the list.
            Debug.Assert(!isInitialized, "CardCollectionPanel: re-initialization not allowed");

            // ToList snapshots the filtered cards, so later inventory changes appear only after
            // OnPresetUpdated.
            cards = GetCardsInCollection().ToList();
            if (shouldSortCards)
                cards.Sort(sortFunctions[sortButton.CurrentSortType]);

            isInitialized = true;
        }

        /// <summary>
        /// This counts the live filter again rather than the cached list.
        /// </summary>
        public override int GetCardCount()
        {
            return GetCardsInCollection().Count();
        }

		public void OnSortTypeChanged(SortLoopButton.SortType sortType)
		{
			// The sort uses the button's current type, not the sortType argument.
			cards.Sort(sortFunctions[sortButton.CurrentSortType]);
		}

		public void OnPresetUpdated(CardPreset preset)
		{
			// The list is rebuilt and sorted with one comparison, since membership depends on the
			// preset's cards.
			cards = GetCardsInCollection().ToList();
			cards.Sort(sortFunctions[sortButton.CurrentSortType]);
		}

		#endregion
		#region Делегаты
		public override void SetCard(CardHolder holder, int cardIndex)
        {
            // cardIndex must be below the cached list's count; the list indexer throws otherwise.
            PlayerCard card = cards[cardIndex];

            // Listeners are cleared before subscribing, since pooled holders are bound again and
            // again.
            holder.ClearListeners();
            holder.CardClicked += OnCardClicked;            
            holder.SetCard(card, false);

            holder.name = card.GetGameData().CardName;
        }
        #endregion
        #region Behaviours
        protected virtual bool IsCardInCollection(PlayerCard card)
        {
            // A card already in the preset is left out even when it is compatible.
            return Preset.IsCardCompatible(card)
                && !Preset.Cards.Contains(card);
        }

        protected virtual IEnumerable<PlayerCard> GetCardsInCollection()
        {
            Debug.Assert(Preset != null);

            return AllPlayerCards.Where(IsCardInCollection);
        }
        #endregion
        #region Listeners        
        private void OnCardClicked(CardHolder holder)
        {
			if (CardClicked == null)
				return;

			CardClicked(holder);
        }
        #endregion

        #region Static Sorting Methods
        /// <summary>
        /// Higher level comes first; equal levels fall back to the rarity order, so cards at level
        /// 3 are then ordered by rarity.
        /// </summary>
        private static int SortByLevel(PlayerCard card1, PlayerCard card2)
		{
            if (card1.Level == card2.Level)
                return SortByRarity(card1, card2);
            
			return card2.Level.CompareTo(card1.Level);
        }

        private static int SortByRarity(PlayerCard card1, PlayerCard card2)
		{
            Rarity rarity1 = card1.GetGameData().Rarity;
            Rarity rarity2 = card2.GetGameData().Rarity;

            if (rarity1 == rarity2)
                return string.Compare(card2.GameDataID, card1.GameDataID, StringComparison.Ordinal);

            // Arguments are swapped so the higher rarity value sorts first.
            return rarity2.CompareTo(rarity1);
        }
		#endregion
	}
}
