/*
 * Represents one card owned by a player, deserialized from JSON and exposed as a rewardable item.
 * Static card data and the per-level rarity row are looked up lazily from the loaded game data and
 * cached. UpdateData copies new server counts in and raises CardUpdated so listeners can refresh.
 * Upgrade checks combine the owned Amount with the CardRequired value of the current level row.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Utilities;
using UnityEngine;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.UserAuthentication;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerCard : IRewardable
    {
        /// <summary>
        /// Cached static card data, filled on the first GetGameData call or replaced by
        /// SetGameData.
        /// </summary>
        private GameDataCard gameData;
        /// <summary>
        /// Cached level row, reused only while its Level matches the card's current Level.
        /// </summary>
        private GameDataCardLevelByRarity levelRarity;

        public event Action CardUpdated;

        [JsonProperty("amount")]
        public int Amount { get; private set; }

        [JsonProperty("card_code")]
        public string GameDataID { get; private set; }

        [JsonProperty("level")]
        public int Level { get; private set; }

        [JsonProperty("player_id")]
        public string PlayerId { get; private set; }

        [JsonProperty("is_new")]
        public bool IsNew { get; private set; }

        public PlayerCard() { }

        public PlayerCard(string gameDataId, int level)
        {
            GameDataID = gameDataId;
            Level = level;
        }

        public void RaiseCardUpdated()
        {
            CardUpdated?.Invoke();
        }

        public GameDataCard GetGameData()
        {
            if(gameData == null)
                gameData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCardById(GameDataID);
            return gameData;
        }

        /// <summary>
        /// Swaps in static data directly and keeps GameDataID consistent with it, so later
        /// GetGameData calls skip the lookup.
        /// </summary>
        public void SetGameData(GameDataCard value, int level)
        {
            gameData = value;
            GameDataID = gameData.ID;
            Level = level;
        }

        public GameDataCardLevelByRarity GetLevelByRarity()
        {
            // Refetches when no row is cached yet or when Level has changed since, for example
            // after UpdateData raised it from 3 to 4.
            if (levelRarity == null || levelRarity.Level != Level)
            {
                var gameData = GetGameData();
                levelRarity = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetCardLevelByLevelAndRarity(gameData.Rarity, Level);

                Debug.Assert(levelRarity.Level == Level && levelRarity.Rarity == gameData.Rarity);
            }

            return levelRarity;
        }

        /// <summary>
        /// Copies only Amount and Level from the server copy; IsNew and PlayerId keep their current
        /// values.
        /// </summary>
        public void UpdateData(PlayerCard data)
        {
            Amount = data.Amount;
            Level = data.Level;
            RaiseCardUpdated();
        }

        /// <summary>
        /// Returns null because this type supplies no database id to the rewardable interface.
        /// </summary>
        public string GetItemDatabaseID()
        {
            return null;
        }

        public string GetItemGameDataID()
        {
            return GameDataID;
        }

        public string GetItemName()
        {
            return GetGameData().CardName;
        }

        public Rarity GetItemRarity()
        {
            return GetGameData().Rarity;
        }

        public Sprite GetItemSprite(bool isLarge = false)
        {
            return GetGameData().GetItemSprite(isLarge ? CardSpriteSize.Large : CardSpriteSize.Regular);
        }

        public bool IsCard()
        {
            return true;
        }

        public bool IsSeen()
        {
            return !IsNew;
        }

        public void MarkSeen()
        {
            IsNew = false;
        }

        public bool IsPlayerOwnCard()
        {
            return PlayerId == CurrentPlayer.Player.Profile.PlayerId;
        }

        /// <summary>
        /// A level row that needs zero cards marks the last level.
        /// </summary>
        public bool IsMaximumLevel()
        {
            return GetLevelByRarity().CardRequired == 0;
        }

        /// <summary>
        /// Amount 12 with CardRequired 10 is upgradable. At max level CardRequired is 0, so
        /// HasEnoughCardToUpgrade alone would be true; the max check rules that case out.
        /// </summary>
        public bool IsUpgradable()
        {
            return !IsMaximumLevel() && HasEnoughCardToUpgrade();
        }

        public bool HasEnoughCardToUpgrade()
        {
            return Amount >= GetLevelByRarity().CardRequired;
        }

        /// <summary>
        /// Compares for exact equality with the per-card limit from game data.
        /// </summary>
        public bool IsReachCollectingLimit()
        {
            return Amount == Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetCardCollectingLimitAmount(GetGameData());
        }
    }
}
