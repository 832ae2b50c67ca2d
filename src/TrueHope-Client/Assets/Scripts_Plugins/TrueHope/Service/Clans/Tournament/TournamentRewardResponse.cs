/*
 * Models the tournament reward response: a round reward and an end reward, each with lootboxes,
 * equipment, cards and both currencies, plus the user record. GetLootBoxAmount groups a reward's
 * lootboxes by their game data id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Tournament
{
    public class TournamentRewardResponse : ResponseData
    {
        [JsonProperty("round_reward")] public TournamentRewardData RoundReward { get; private set; }
        [JsonProperty("end_reward")] public TournamentRewardData EndReward { get; private set; }
        [JsonProperty("user")] public UserAuthentication.HopeUser User { get; private set; }
    }

    /// <summary>
    /// String-backed reward kind; its constructor is protected, so LootBox, wrapping loot_box, is
    /// the only instance created here.
    /// </summary>
    public class RewardType : TAStringEnum<RewardType>
    {
        protected RewardType(string value) : base(value)
        {
        }

        public static readonly RewardType LootBox = new RewardType("loot_box");
    }

    public class TournamentRewardData
    {
        [JsonProperty("lootboxes")] public PlayerLootBox[] LootBoxes { get; private set; }

        [JsonProperty("equipments")] public PlayerEquipment[] Equipments { get; private set; }
        [JsonProperty("cards")] public PlayerCard[] Cards { get; private set; }

        [JsonProperty("soft_currency")] public int SoftCurrency { get; private set; }
        [JsonProperty("hard_currency")] public int HardCurrency { get; private set; }

        public Dictionary<string, int> GetLootBoxAmount()
        {
            // A new dictionary on each call counts the entries per LootBoxGameDataID, so ids a, b,
            // a give a 2 and b 1; an empty array gives an empty dictionary, while a null LootBoxes
            // array makes the loop throw.
            Dictionary<string, int> lootAmount = new Dictionary<string, int>();
            
            foreach (var lootBox in LootBoxes)
            {
                string key = lootBox.LootBoxGameDataID;
                if (!lootAmount.ContainsKey(key))
                {
                    lootAmount.Add(key,0);
                }

                lootAmount[key] += 1;
            }

            return lootAmount;
        }
    }
}
