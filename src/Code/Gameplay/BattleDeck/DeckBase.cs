/*
 * Shared base for battle decks. It keeps every card by GameDataID and the set of IDs currently
 * handed out; subclasses add to that set when generating, and OnUsedCard removes from it.
 */
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.MainGameplay.Model;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public abstract class DeckBase
    {
        protected readonly bool isLocalPlayer;
        protected readonly HashSet<string> selectedCards;
        protected readonly Dictionary<string, PlayerBattleCard> allCards;

        protected DeckBase(IEnumerable<PlayerBattleCard> cardList, bool localPlayer)
        {
            this.allCards = new Dictionary<string, PlayerBattleCard>(cardList.Count());
            this.selectedCards = new HashSet<string>();
            this.isLocalPlayer = localPlayer;

            foreach (var card in cardList)
            {
                // Dictionary.Add throws on a repeated GameDataID, so the card list must hold each
                // card once.
                this.allCards.Add(card.GameDataID, card);
            }
        }

        public abstract PlayerBattleCard GenerateCard();

        public virtual void Reset(int seed)
        {
            this.selectedCards.Clear();
        }

        public virtual void OnUsedCard(string gameDataID)
        {
            Debug.Assert(this.selectedCards.Contains(gameDataID), "There is no card in deck with id: " + gameDataID);
            this.selectedCards.Remove(gameDataID);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an ID that is not in this deck.
        /// </summary>
        public PlayerBattleCard GetCardById(string gameDataId)
        {
            return this.allCards[gameDataId];
        }
    }
}
