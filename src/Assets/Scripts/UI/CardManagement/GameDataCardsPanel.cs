/*
 * Lists game-data cards the player does not own, drawn from the global GameData.Cards through the
 * authentication singleton, with each subclass choosing which cards to show through
 * IsCardInCollection. The protected helpers check ownership, PVP rank and the active preset's
 * weapon type. Init stores the info dialog, builds the set of owned IDs, and builds and sorts the
 * card list. Call Init before SetCard or GetCardCount, since both rely on that state. Clicking a
 * holder opens the dialog for that card's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.PresetManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.UI.CardManagement
{
    /// <summary>
    /// Common base card panel for locked cards.
    /// </summary>
	public abstract class GameDataCardsPanel : BaseCardsPanel
    {
		#region Public Properties
		/// <summary>
		/// Read fresh from the singleton on each access rather than cached.
		/// </summary>
		private GameDataCard[] AllGameDataCards { get { return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.Cards; } }
		#endregion
		#region Содержимое
		private readonly Dictionary<SortLoopButton.SortType, Comparison<GameDataCard>> sortFunctions = new Dictionary<SortLoopButton.SortType, Comparison<GameDataCard>>
		{
			{SortLoopButton.SortType.Rarity, SortByRarity},
			{SortLoopButton.SortType.Level, SortByLevel},
		};

		private CardInventoryDialog cardInventoryDialog;
		/// <summary>
		/// Built once in Init and not refreshed afterwards, so cards gained later still count as
		/// undiscovered until Init runs again.
		/// </summary>
		private HashSet<string> ownedGameDataCardIDs;
		private List<GameDataCard> undiscoveredCards;
		#endregion
		#region Юнити сообщения
		/// <summary>
		/// Init panel with the inventory dialog that shows card info when a card is clicked.
		/// </summary>
		public void Init(CardInventoryDialog dialog)
		{
			cardInventoryDialog = dialog;
			// Owning several copies of the same card yields one ID, because the HashSet drops
			// duplicates.
			ownedGameDataCardIDs = new HashSet<string>(AllPlayerCards.Select(playerCard => playerCard.GameDataID));
			undiscoveredCards = GetUndiscoveredCards().ToList();

			SortLoopButton.SortType sortType = sortButton.CurrentSortType;
			// Indexing the map throws for sort types other than Rarity and Level.
			undiscoveredCards.Sort(sortFunctions[sortType]);			
		}
		#endregion
		#region События
		public override int GetCardCount()
        {
            // The filter is run again here, so the count comes from the live game data, not from
            // the cached list.
            return GetUndiscoveredCards().Count();
        }
		
		public void OnSortTypeChanged(SortLoopButton.SortType sortType)
		{
			// The order given by this sort is the one SetCard indexes into.
			undiscoveredCards.Sort(sortFunctions[sortType]);
		}

		public override void SetCard(CardHolder holder, int cardIndex)
        {
            GameDataCard card = undiscoveredCards[cardIndex];

            holder.ClearListeners();
            // Holders show game data rather than a PlayerCard, because no owned instance exists
            // for these cards.
            holder.SetUndiscoveredCard(card);
            holder.CardClicked += OnClickedCard;
        }
        #endregion
        #region Проверки
		/// <summary>
		/// Get the card that is acceptable to display in this panel
		/// </summary>
		/// <param name="card">GameData of the card</param>
		/// <returns>True if card is acceptable to display in this panel. Otherwise false.</returns>
		protected abstract bool IsCardInCollection(GameDataCard card);

        protected bool IsUndiscovered(GameDataCard card)
        {
            // Ownership is matched by game-data ID, not by card instance.
            return !ownedGameDataCardIDs.Contains(card.ID);
        }

        protected bool IsPVPRankCompatible(GameDataCard card)
        {
            return CurrentPlayer.CardManager.IsPVPRankCompatible(card);
        }

        protected bool IsMatchWithCurrentPreset(GameDataCard card)
        {
            PresetInfo presetInfo = CurrentPlayer.PresetManager.ActivePreset;
            WeaponType weaponType = card.WeaponType;

            // Only cards whose weapon type equals the active preset's weapon type pass.
            return weaponType == presetInfo.WeaponType;
        }
		#endregion
		#region Behaviours
		/// <summary>
		/// Get all list of card displayed on panel
		/// </summary>
		private IEnumerable<GameDataCard> GetUndiscoveredCards()
        {
            // Before sorting, cards come in the order of GameData.Cards.
            return AllGameDataCards.Where(IsCardInCollection);
        }
        #endregion
        #region Делегаты
        private void OnClickedCard(CardHolder cardHolder)
        {
            cardInventoryDialog.ShowInfoDialog(cardHolder.DataCard);
        }
        #endregion
        #region Стандартное сравнение
        /// <summary>
        /// Game-data cards are ordered by rarity under both sort types.
        /// </summary>
        private static int SortByLevel(GameDataCard gameDataCard1, GameDataCard gameDataCard2)
        {
            return SortByRarity(gameDataCard1, gameDataCard2);
        }

        private static int SortByRarity(GameDataCard gameDataCard1, GameDataCard gameDataCard2)
        {
            // Highest rarity comes first; List.Sort is unstable, so cards of equal rarity may come
            // out in any order.
            return gameDataCard2.Rarity.CompareTo(gameDataCard1.Rarity);
        }
        #endregion
    }
}
