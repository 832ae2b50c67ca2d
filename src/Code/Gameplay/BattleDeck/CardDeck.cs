/*
 * Generates cards for a battle hand in cycles of shuffled turns and queued turns. In shuffled
 * turns, each draw picks a rarity by weighted chance among rarities that still have cards, then a
 * random card of that rarity, and removes it from the pool; cards played then are held in
 * tempList. On the first play after those turns, the remaining pool, the held cards and the played
 * card move into queuedDeck in that order, and draws take from its front. Once the play count
 * passes the total, all queued cards but one return to the pool and the cycle restarts.
 */
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Utilities;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Utilities;
using UnityEngine;
using TrueSync;
using TaltaTix.UserAuthentication;

namespace TaltaTix.Hope.Battle
{
    public class CardDeck : DeckBase
    {
        /// <summary>
        /// Pool of card IDs available to random draws, split by rarity.
        /// </summary>
        private readonly Dictionary<Rarity, List<string>> deckByRarity;
        /// <summary>
        /// Normalized draw weights, recomputed from config before each shuffled draw.
        /// </summary>
        private readonly Dictionary<Rarity, FP> chances;
        private readonly Queue<string> queuedDeck;
        private readonly List<string> tempList;

        /// <summary>
        /// Counts played cards in the current cycle, not draws. GenerateCard reads it to choose
        /// shuffled or queued mode.
        /// </summary>
        private int turnCounter;
        private readonly Randomize random = new Randomize();
        private int shuffledTurns;

        private int queuedTurns { get { return GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.QueuedTurns; } }
        private int shuffleSize { get { return this.deckByRarity.Sum(pair => pair.Value.Count); } }
        private int totalTurns { get { return shuffledTurns + queuedTurns; } }

        public CardDeck(IEnumerable<PlayerBattleCard> cardList, bool localPlayer) : base(cardList, localPlayer)
        {
            this.deckByRarity = new Dictionary<Rarity, List<string>>();
            this.queuedDeck = new Queue<string>(8);
            this.tempList = new List<string>(8);

            this.deckByRarity[Rarity.Common] = new List<string>(8);
            this.deckByRarity[Rarity.Uncommon] = new List<string>(8);
            this.deckByRarity[Rarity.Rare] = new List<string>(8);
            this.deckByRarity[Rarity.Legendary] = new List<string>(8);

            this.chances = new Dictionary<Rarity, FP>(4);
            this.InitDeck();
        }

        public override void Reset(int seed)
        {
            base.Reset(seed);

            this.random.SetSeed(seed);

            this.queuedDeck.Clear();
            this.tempList.Clear();
            this.InitDeck();

            this.NormalizeChances();
        }

        public override void OnUsedCard(string gameDataID)
        {
            // Incremented first, so the branch below is chosen by the turn that follows this play.
            this.turnCounter++;

            base.OnUsedCard(gameDataID);

            var card = GetCardById(gameDataID);

            if (IsShuffledTurn())
            {
                Debug.Assert(this.queuedDeck.Count <= 1, "queuedDeck.Count <= 1");

                // At most one card is left queued from the previous cycle. It rejoins the pool
                // here, so it is excluded from the first draw of the new cycle.
                if (this.queuedDeck.Count > 0)
                {
                    var cardID = this.queuedDeck.Dequeue();
                    this.deckByRarity[this.allCards[cardID].GameData.Rarity].Add(cardID);
                }

                Debug.Assert(this.shuffleSize >= 0, "Shuffle size can't be negative!");
                Debug.Assert(this.shuffleSize == 0 || !this.deckByRarity[card.GameData.Rarity].Contains(gameDataID), "Deck by rarity already contains the card!");

                // Cards played in shuffled turns are held out of the pool until the queued phase.
                tempList.Add(gameDataID);
            }
            else if (tempList.Count > 0 || shuffleSize > 0)
            {
                Debug.Assert(this.queuedDeck.Count == 0, "queuedDeck.Count == 0");

                // First play of the queued phase: pool leftovers are queued first, then the held
                // cards, then this card, so the queue runs unplayed cards, older plays, newest
                // play.
                foreach (var item in this.deckByRarity)
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        this.queuedDeck.Enqueue(item.Value[i]);
                    }
                    item.Value.Clear();
                }

                tempList.Add(gameDataID);
                while (tempList.Count > 0)
                {
                    this.queuedDeck.Enqueue(this.tempList[0]);
                    this.tempList.RemoveAt(0);
                }
            }
            else
            {
                Debug.Assert(this.shuffleSize == 0, "shuffleSize == 0");
                // Later queued plays go to the back, keeping the queue in play order.
                this.queuedDeck.Enqueue(gameDataID);
            }

            // The cycle ends on the play that takes the counter past totalTurns. For example, with
            // 4 shuffled and 3 queued turns, that is the 8th play.
            if (turnCounter > this.totalTurns)
            {
                this.turnCounter = 0;

                while (queuedDeck.Count > 1)
                {
                    var cardDataID = this.queuedDeck.Dequeue();
                    var card_ = this.allCards[cardDataID];
                    this.deckByRarity[card_.GameData.Rarity].Add(cardDataID);
                }
            }
        }

        public override PlayerBattleCard GenerateCard()
        {
            return ShuffleRandomWithRarityChance();
        }

        private void InitDeck()
        {
            this.deckByRarity[Rarity.Common].Clear();
            this.deckByRarity[Rarity.Uncommon].Clear();
            this.deckByRarity[Rarity.Rare].Clear();
            this.deckByRarity[Rarity.Legendary].Clear();

            foreach (var item in this.allCards)
            {
                this.deckByRarity[item.Value.GameData.Rarity].Add(item.Key);
            }

            // Shuffled turns are capped so shuffled plus queued turns stays below the card count.
            // For example, 8 cards with ShuffledTurns 6 and QueuedTurns 3 sum to 9, so
            // shuffledTurns becomes 8 - 3 - 1 = 4.
            this.shuffledTurns = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.ShuffledTurns;

			if(shuffledTurns + queuedTurns >= this.allCards.Count)
            {
                shuffledTurns = this.allCards.Count - queuedTurns - 1;
            }

            this.turnCounter = 0;
        }

        private bool IsShuffledTurn()
        {
            return this.turnCounter < this.shuffledTurns;
        }

        private PlayerBattleCard ShuffleRandomWithRarityChance()
        {
            string generatedCardID = string.Empty;

            if (IsShuffledTurn())
            {
                Debug.Assert(!this.deckByRarity.All(pair => pair.Value.Count == 0), "deckByRarity must contain a card!");
                this.NormalizeChances();

                DeckRarityChance[] rarityList = GameAuthentication<PlayerData, GameData>.Instance.GameData.DeckRarityChances;
                FP roll = this.random.NextFP();
                FP accum = 0;

                // Normalized chances sum to one, and the roll selects the first rarity whose
                // running total reaches it. Example: weights Common 0.6, Rare 0.3 and Legendary
                // 0.1, with no Rare cards left, normalize to about 0.857, 0 and 0.143, so a roll
                // of 0.9 passes Common and Rare and lands on Legendary.
                for (int i = 0; i < rarityList.Length; i++)
                {
                    Rarity rarity = rarityList[i].Rarity;
                    accum += this.chances[rarity];

                    if (roll <= accum)
                    {
                        var cardIds = this.deckByRarity[rarity];
                        generatedCardID = cardIds[this.random.Next(0, cardIds.Count)];
                        break;
                    }
                }

                var cards = this.deckByRarity[GetCardById(generatedCardID).GameData.Rarity];
                // Removing the card stops it from being drawn again until it is played and cycled
                // back.
                cards.Remove(generatedCardID);
            }
            else
            {
                Debug.Assert(this.queuedDeck.Count > 0, "Queued deck can't be empty!");

                generatedCardID = this.queuedDeck.Dequeue();
            }

            var generatedCard = GetCardById(generatedCardID);

            Debug.Assert(!string.IsNullOrEmpty(generatedCardID), "Selected card is null!");

            this.selectedCards.Add(generatedCardID);
			return generatedCard;
        }

        private void NormalizeChances()
        {
            DeckRarityChance[] rarityList = GameAuthentication<PlayerData, GameData>.Instance.GameData.DeckRarityChances;
            FP sum = FP.Zero;

            for (int i = 0; i < rarityList.Length; i++)
            {
                Rarity rarity = rarityList[i].Rarity;
                if (deckByRarity[rarity].Count > 0)
                {
                    this.chances[rarity] = rarityList[i].Chance;
                }
                else
                {
                    this.chances[rarity] = 0;
                }

                // Rarities with no cards get zero weight, so the roll never lands on an empty
                // list.
                sum += this.chances[rarity];
            }

            for (int i = 0; i < rarityList.Length; i++)
            {
                Rarity rarity = rarityList[i].Rarity;
                this.chances[rarity] /= sum;
            }

        }
    }
}
