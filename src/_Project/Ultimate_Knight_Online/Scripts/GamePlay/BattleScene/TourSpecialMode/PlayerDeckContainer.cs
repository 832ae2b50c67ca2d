/*
 * Holds a player deck and an enemy deck. SetDeck writes one or the other depending on isPlayer,
 * and either may be null until set.
 */
using System;
using UnityEngine.Assertions;

namespace TaltaTix.Hope.Battle
{
    [Serializable]
    public class PlayerDeckContainer
    {
        private DeckBase playerDeck;
        private DeckBase enemyDeck;

        public PlayerDeckContainer()
        {
        }

        public DeckBase PlayerDeck => playerDeck;
        public DeckBase EnemyDeck => enemyDeck;

        public void SetDeck(DeckBase deck, bool isPlayer)
        {
            if (isPlayer)
            {
                playerDeck = deck;
            }
            else
            {
                enemyDeck = deck;
            }
        }
    }
}
