/*
 * Hands out cards in a fixed rotating order, skipping any that are already in hand.
 */
using System.Collections.Generic;
using TaltaTix.Hope.MainGameplay.Model;

namespace TaltaTix.Hope.Battle
{
    public class QueuedCardDeck : DeckBase
    {
        private readonly Queue<PlayerBattleCard> cardQueue;

        public QueuedCardDeck(IEnumerable<PlayerBattleCard> cardList) : base(cardList, true)
        {
            this.cardQueue = new Queue<PlayerBattleCard>(cardList);
        }

        public override PlayerBattleCard GenerateCard()
        {
            var card = this.cardQueue.Dequeue();

            // Example: with queue A, B, C and A in hand, A moves to the back and B is returned,
            // leaving C, A, B.
            while (this.selectedCards.Contains(card.GameDataID))
            {
                this.cardQueue.Enqueue(card);
                card = this.cardQueue.Dequeue();
            }

            this.selectedCards.Add(card.GameDataID);
            this.cardQueue.Enqueue(card);

            return card;
        }
    }
}
