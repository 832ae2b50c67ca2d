/*
 * Read-only queries over one PlayerData's owned cards and card presets. A preset is looked up by
 * ID and turned into owned cards by matching GameDataIDs. Single cards are found by ID, cards are
 * counted by weapon type, and a donation check and the first upgradable card of the active
 * preset's weapon are also provided. Every card query walks the Cards list in order.
 */
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.CardManagement
{
    public class CardInventory
    {
        /// <summary>
        /// Kept as a reference, so each query sees the player's current data.
        /// </summary>
        private readonly PlayerData playerData;

        public CardInventory(PlayerData playerData)
        {
            this.playerData = playerData;
        }

        /// <summary>
        /// Returns null when presets are not loaded or the ID is absent, because TryGetValue leaves
        /// the out value null.
        /// </summary>
        public CardPresetElement[] GetPresetElements(int cardPresetID)
        {
            if (playerData.CardPresets == null)
            {
                // Cannot log anything here because it is possible to call this from HomelandPage.SetHomelandDataBackend()
                // where the data is not yet set in HopeAnalytics.
                return null;
            }

            CardPresetElement[] matchingArray;
            playerData.CardPresets.TryGetValue(cardPresetID, out matchingArray);
            return matchingArray;
        }

        /// <summary>
        /// Never returns null: a missing preset yields an empty set. The preset's GameDataIDs go
        /// into a set, the owned cards are scanned, and scanning stops once the count equals the
        /// preset size. Example: a three-element preset whose player owns only two of those cards
        /// returns two cards, and the assertion reports 2/3.
        /// </summary>
        public HashSet<PlayerCard> GetPresetCards(int cardPresetID)
        {
            var elements = GetPresetElements(cardPresetID);

            HashSet<PlayerCard> presetCards = new HashSet<PlayerCard>();

            if (elements != null)
            {
                HashSet<string> localCardIDSet = new HashSet<string>();
                foreach (CardPresetElement e in elements)
                {
                    localCardIDSet.Add(e.GameDataID);
                }

                foreach (PlayerCard card in playerData.Cards)
                {
                    if (localCardIDSet.Contains(card.GameDataID))
                    {
                        // Each matched card is expected to belong to the current player.
                        Debug.Assert(card.PlayerId == CurrentPlayer.Profile.PlayerId,
                            string.Format("CardInventory: PlayerID mismatch: {0} != {1}",
                            CurrentPlayer.Profile.PlayerId, card.PlayerId));
                        presetCards.Add(card);
                        if (presetCards.Count == elements.Length)
                        {
                            break;
                        }
                    }
                }
                Debug.Assert(presetCards.Count == elements.Length,
                    string.Format("CardInventory: Mismatch preset cards count: {0}/{1}",
                    presetCards.Count, elements.Length));
            }

            return presetCards;
        }

        /// <summary>
        /// Linear search that returns the first card with this GameDataID, or null when none
        /// matches.
        /// </summary>
        public PlayerCard GetCard(string gameDataID)
        {
            foreach (PlayerCard card in playerData.Cards)
            {
                if (card.GameDataID == gameDataID)
                {
                    return card;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the player's list itself, not a copy, so changes made by callers alter the
        /// player data.
        /// </summary>
        public List<PlayerCard> GetCards()
        {
            return playerData.Cards;
        }

        /// <summary>
        /// Every card must have game data; its WeaponType is compared directly.
        /// </summary>
        public int GetCardsByWeaponCount(WeaponType weaponType)
        {
            var matchingCardsCount = 0;
            var cards = playerData.Cards;
            for (var i = 0; i < cards.Count; i++)
	        {
                var playerCard = cards[i];
	            var gameData = playerCard.GetGameData();
	            if (gameData.WeaponType == weaponType)
	            {
	                matchingCardsCount++;
	            }
	        } 
	        return matchingCardsCount;
        }

        /// <summary>
        /// True only when the card is owned and its Amount is above zero; an unknown ID gives
        /// false.
        /// </summary>
        public bool HaveEnoughCardForDonation(string gameDataCardID)
        {
            UnityEngine.Debug.Assert(!string.IsNullOrEmpty(gameDataCardID),
                                      "GameDataCardID cannot be null or empty");

            var card = GetCard(gameDataCardID);
            return (card != null) && (card.Amount > 0);
        }

        /// <summary>
        /// Cards are checked in list order. The first one whose weapon type matches the active
        /// preset's and which the card manager calls upgradable is returned, or null when no card
        /// qualifies.
        /// </summary>
        public PlayerCard GetFirstUpgradeableCard()
        {
            foreach (var card in GetCards())
            {
                var weaponType = card.GetGameData().WeaponType;
                var isCardFromActiveCardSet =
                    PlayerManagement.CurrentPlayer.PresetManager.ActivePreset.WeaponType == weaponType;
                var isCardUpgradeable =
                    PlayerManagement.CurrentPlayer.CardManager.IsCardUpgradable(card);
                if (isCardFromActiveCardSet && isCardUpgradeable)
                {
                    return card;
                }
            }
            return null;
        }
    }
}
