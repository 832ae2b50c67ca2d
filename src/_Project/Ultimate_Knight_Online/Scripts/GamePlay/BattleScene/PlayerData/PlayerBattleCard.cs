/*
 * Wraps a player's card for battle: it keeps the card ID and level, loads the card's game data,
 * level parameters and action config from the game data singleton, and applies perk and tour
 * adjustments to level and stamina cost. Init runs both from the PlayerCard constructor and after
 * JSON deserialization, since only GameDataID and Level are serialized. Perk level changes reload
 * the parameters for the new battle level. Stamina changes recompute the cost and raise
 * BattleStaminaChanged only when the value actually changes.
 */
using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

using TaltaTix.Utilities;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay.Manager;

namespace TaltaTix.Hope.MainGameplay.Model
{
    [Serializable]
    public class PlayerBattleCard
    {
        private const string configReferencePath = "AssetBundles/Data/CardData/BattleCardConfigReference";
        private const int minStaminaCost = 1;
        private const int minBattleLevel = 1;

        // Separated for calculation clarity
        private int perkLevelExtra = 0;
        private int perkStaminaExtra = 0;
        private int tourStaminaExtra = 0;

        /// <summary>
        /// Call when value is updated in UpdateStaminaCost()
        /// </summary>
        public event Action BattleStaminaChanged;

        public PlayerBattleCard()
        {
        }

        public PlayerBattleCard(PlayerCard playerCard)
        {
            GameDataID = playerCard.GameDataID;
            Level = playerCard.Level;
            Init();
        }

        [JsonProperty]
        public string GameDataID { get; private set; }

        [JsonProperty]
        public int Level { get; private set; }

        /// <summary>
        /// Never below 1: for example, Level 2 with a perk extra of -3 gives Max(1, -1) = 1.
        /// </summary>
        [JsonIgnore]
        public int BattleLevel => Mathf.Max(minBattleLevel, Level + perkLevelExtra);

        /// <summary>
        /// Stays 0 after construction until Reset or SetPerkStaminaModification runs
        /// UpdateStaminaCost.
        /// </summary>
        [JsonIgnore]
        public int BattleStaminaCost { get; private set; }

        [JsonIgnore]
        public GameDataCard GameData { get; private set; }

        [JsonIgnore]
        public GameDataCardAttackParams AttackParams { get; private set; }

        [JsonIgnore]
        public GameDataCardDefenseParams DefenseParams { get; private set; }

        [JsonIgnore]
        public GameDataCardSupportParams SupportParams { get; private set; }

        [JsonIgnore]
        public CardActionsConfig ActionsConfig { get; private set; }

        /// <summary>
        /// Adds to the running perk level total rather than replacing it, then reloads the params
        /// at the new battle level.
        /// </summary>
        public void AddPerkLevelModification(int addValue)
        {
            perkLevelExtra += addValue;
            UpdateCardParams(GameData);
        }

        public void SetPerkStaminaModification(int newValue)
        {
            perkStaminaExtra = newValue;
            UpdateStaminaCost();
        }

        public void Reset()
        {
            perkLevelExtra = 0;
            perkStaminaExtra = 0;
            // Drops the perk adjustments but re-reads this card's tour stamina extra from the
            // manager's tour mode.
            tourStaminaExtra = MainGameplayManager.Instance.TourSpecialMode.GetExtraStaminaCost(this);

            UpdateCardParams(GameData);
            UpdateStaminaCost();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Init();
        }

        private void Init()
        {
            // Looks up the game data by GameDataID, so GameDataID must be set before Init;
            // UpdateCardParams dereferences the result.
            GameData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCardById(GameDataID);
            Debug.Assert(
                GameData != null, 
                "PlayerBattleCard, Invalid GameDataID: " + GameDataID
            );
            UpdateCardParams(GameData);
            UpdateCardActionsConfig(GameData);
        }

        private void UpdateCardParams(GameDataCard gameData)
        {
            // Only the params for the card's own type are loaded; the other two stay as they were.
            if (gameData.CardType == CardType.Attack)
            {
                AttackParams = GameData.GetParamsAtLevel<GameDataCardAttackParams>(BattleLevel);
                Debug.Assert(AttackParams != null);
            }
            else if (gameData.CardType == CardType.Defense)
            {
                DefenseParams = GameData.GetParamsAtLevel<GameDataCardDefenseParams>(BattleLevel);
                Debug.Assert(DefenseParams != null);
            }
            else if (gameData.CardType == CardType.Support)
            {
                SupportParams = GameData.GetParamsAtLevel<GameDataCardSupportParams>(BattleLevel);
                Debug.Assert(SupportParams != null);
            }
        }

        private void UpdateCardActionsConfig(GameDataCard gameData)
        {
            ActionsConfig = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetCardActionsConfig(gameData.ID);
        }

        private void UpdateStaminaCost()
        {
            var originalBattleStaminaCost = BattleStaminaCost;

            // Summed, then clamped: base 3 with perk -5 and tour 0 gives -2, which is stored as
            // the minimum of 1.
            var cost = GameData.StaminaCost + perkStaminaExtra + tourStaminaExtra;
            BattleStaminaCost = Mathf.Max(minStaminaCost, cost);

            // The first update from 0 always fires, since the stored cost is at least 1.
            if (BattleStaminaCost != originalBattleStaminaCost)
            {
                BattleStaminaChanged.InvokeIfNotNull();
            }
        }
    }
}
