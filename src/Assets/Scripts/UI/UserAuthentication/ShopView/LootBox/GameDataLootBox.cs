/*
 * Describes one loot box row read from JSON and turns its flat per-rarity columns into lookups for
 * callers. Newtonsoft fills the columns. The card and equipment rarity tables are built lazily on
 * first request and cached, and so is the array of four fixed rewards. Building the fixed rewards
 * also folds them into the box's own totals: equipment counts per rarity and the soft and hard
 * currency ranges. The rarity tables copy the counts when they are first built.
 * GetFixedRewardsData must therefore run before GetEquipmentLootBoxDataByRarity if the equipment
 * counts should include fixed rewards.
 */
using UnityEngine.Assertions;
using Newtonsoft.Json;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Hope.UI;
using TaltaTix.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary>
    /// Setters are private, so after deserialization only the methods below change state, and only
    /// the counts and currency ranges that SetupByFixedRewardsData touches.
    /// </summary>
    public class GameDataLootbox
    {
        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("localization_name")]
        public string LocalizationName { get; private set; }

        [JsonProperty("localization_desc")]
        public string LocalizationDesc { get; private set; }

        [JsonProperty("loot_box_image")]
        public string LootBoxImage { get; private set; }

        /// <summary>
        /// The fixed reward columns are public fields, not properties; with their type and amount
        /// columns they form four parallel slots, 1 to 4, that GetFixedRewardsData combines into
        /// LootBoxFixedRewardData entries.
        /// </summary>
        [JsonProperty("fixed_reward_1")]
        public string FixedReward1;
        [JsonProperty("fixed_reward_2")]
        public string FixedReward2;
        [JsonProperty("fixed_reward_3")]
        public string FixedReward3;
        [JsonProperty("fixed_reward_4")]
        public string FixedReward4;

        [JsonProperty("fixed_reward_1_type")]
        public LootBoxFixedRewardType FixedReward1Type;
        [JsonProperty("fixed_reward_2_type")]
        public LootBoxFixedRewardType FixedReward2Type;
        [JsonProperty("fixed_reward_3_type")]
        public LootBoxFixedRewardType FixedReward3Type;
        [JsonProperty("fixed_reward_4_type")]
        public LootBoxFixedRewardType FixedReward4Type;

        [JsonProperty("fixed_reward_1_amount")]
        public long FixedReward1Amount;
        [JsonProperty("fixed_reward_2_amount")]
        public long FixedReward2Amount;
        [JsonProperty("fixed_reward_3_amount")]
        public long FixedReward3Amount;
        [JsonProperty("fixed_reward_4_amount")]
        public long FixedReward4Amount;

        [JsonProperty("price_hard_currency")]
        public long PriceHardCurrency { get; private set; }

        /// <summary>
        /// Soft and hard currency ranges start as the table values and later grow by each matching
        /// fixed reward amount in SetupByFixedRewardsData.
        /// </summary>
        [JsonProperty("soft_currency_min")]
        public long SoftCurrencyMin { get; private set; }

        [JsonProperty("soft_currency_max")]
        public long SoftCurrencyMax { get; private set; }

        [JsonProperty("hard_currency_min")]
        public long HardCurrencyMin { get; private set; }

        [JsonProperty("hard_currency_max")]
        public long HardCurrencyMax { get; private set; }

        [JsonProperty("legendary_card_count")]
        public long LegendaryCardCount { get; private set; }

        [JsonProperty("rare_card_count")]
        public long RareCardCount { get; private set; }

        [JsonProperty("uncommon_card_count")]
        public long UncommonCardCount { get; private set; }

        [JsonProperty("random_rarity_card_count")]
        public long RandomRarityCardCount { get; private set; }


        /// <summary>
        /// Equipment counts per rarity are also incremented by SetupByFixedRewardsData, once per
        /// fixed equipment reward of that rarity, so the four fixed slots can add at most 4 in
        /// total.
        /// </summary>
        [JsonProperty("legendary_equipment_count")]
        public long LegendaryEquipmentCount { get; private set; }

        [JsonProperty("rare_equipment_count")]
        public long RareEquipmentCount { get; private set;}

        [JsonProperty("uncommon_equipment_count")]
        public long UncommonEquipmentCount { get; private set;}

        [JsonProperty("random_rarity_equipment_count")]
        public long RandomRarityEquipmentCount { get; private set;}

        [JsonProperty("common_card_amount_min")]
        public long CommonCardAmountMin { get; private set; }

        [JsonProperty("common_card_amount_max")]
        public long CommonCardAmountMax { get; private set; }

        [JsonProperty("uncommon_card_amount_min")]
        public long UncommonCardAmountMin { get; private set; }

        [JsonProperty("uncommon_card_amount_max")]
        public long UncommonCardAmountMax { get; private set; }

        [JsonProperty("rare_card_amount_min")]
        public long RareCardAmountMin { get; private set; }

        [JsonProperty("rare_card_amount_max")]
        public long RareCardAmountMax { get; private set; }

        [JsonProperty("legendary_card_amount_min")]
        public long LegendaryCardAmountMin { get; private set; }

        [JsonProperty("legendary_card_amount_max")]
        public long LegendaryCardAmountMax { get; private set; }

        /// <summary>
        /// Each card rarity has a weight column and a separate percent string; both are passed
        /// unchanged into LootBoxByRarity, and only the weights decide IsCardExist.
        /// </summary>
        [JsonProperty("common_card_weight")]
        public long CommonCardWeight { get; private set; }

        [JsonProperty("common_card_percent")]
        public string CommonCardPercent { get; private set; }

        [JsonProperty("uncommon_card_weight")]
        public long UncommonCardWeight { get; private set; }

        [JsonProperty("uncommon_card_percent")]
        public string UncommonCardPercent { get; private set; }

        [JsonProperty("rare_card_weight")]
        public long RareCardWeight { get; private set; }

        [JsonProperty("rare_card_percent")]
        public string RareCardPercent { get; private set; }

        [JsonProperty("legendary_card_weight")]
        public long LegendaryCardWeight { get; private set; }

        [JsonProperty("legendary_card_percent")]
        public string LegendaryCardPercent { get; private set; }

        [JsonProperty("common_equipment_weight")]
        public long CommonEquipmentWeight { get; private set; }

        [JsonProperty("common_equipment_percent")]
        public string CommonEquipmentPercent { get; private set; }

        [JsonProperty("uncommon_equipment_weight")]
        public long UncommonEquipmentWeight { get; private set; }

        [JsonProperty("uncommon_equipment_percent")]
        public string UncommonEquipmentPercent { get; private set; }

        [JsonProperty("rare_equipment_weight")]
        public long RareEquipmentWeight { get; private set; }

        [JsonProperty("rare_equipment_percent")]
        public string RareEquipmentPercent { get; private set; }

        [JsonProperty("legendary_equipment_weight")]
        public long LegendaryEquipmentWeight { get; private set; }

        [JsonProperty("legendary_equipment_percent")]
        public string LegendaryEquipmentPercent { get; private set; }

        [JsonProperty("equipment_under_level_weight")]
        public long EquipmentUnderLevelWeight { get; private set; }

        [JsonProperty("equipment_same_level_weight")]
        public long EquipmentSameLevelWeight { get; private set; }

        [JsonProperty("equipment_over_level_weight")]
        public long EquipmentOverLevelWeight { get; private set; }

        [JsonProperty("equipment_under_level_range")]
        public long EquipmentUnderLevelRange { get; private set; }

        [JsonProperty("equipment_over_level_range")]
        public long EquipmentOverLevelRange { get; private set; }

        [JsonProperty("asset_name")]
        public string AssetName { get; private set; }

        [JsonProperty("pvp_rank")]
        public int PvpRank { get; private set; }

        [JsonProperty("category")]
        public LootBoxCategory Category { get; private set; }


        [JsonProperty("loot_box_symbol")]
        public LootBoxSymbol LootBoxModelSymbol { get; private set; }

        [JsonProperty("loot_box_type")]
        public LootBoxType LootBoxModelType { get; private set; }
        /// <summary>
        /// These two have no JsonProperty, so Newtonsoft does not write them through their private
        /// setters and they start at 0; CommonEquipmentCount is raised only by
        /// SetupByFixedRewardsData.
        /// </summary>
        public long CommonCardCount { get; private set; }
        public long CommonEquipmentCount { get; private set; }

        /// <summary>
        /// True when any of the four card weights is positive; counts and amount ranges are not
        /// consulted, so a box with all card weights 0 reports no cards.
        /// </summary>
        public bool IsCardExist()
        {
            return CommonCardWeight > 0 || UncommonCardWeight > 0
                || RareCardWeight > 0 || LegendaryCardWeight > 0;
        }

        /// <summary>
        /// Lazily built rarity caches, null until the matching getter first runs; they are never
        /// rebuilt afterwards, so later changes to the source properties are not reflected in them.
        /// </summary>
        private Dictionary<Rarity, LootBoxByRarity> cardLootBoxRarities;

        private Dictionary<Rarity, LootBoxByRarity> equipmentLootBoxRarities;

        public LootBoxByRarity GetCardLootBoxDataByRarity(Rarity rarity)
        {
            // The first call fills all four rarities at once from the flat card columns, in
            // Common, Uncommon, Rare, Legendary order; the values passed are copies of the longs
            // at that moment.
            if (cardLootBoxRarities == null)
            {
                cardLootBoxRarities = new Dictionary<Rarity, LootBoxByRarity>();
                cardLootBoxRarities.Add(Rarity.Common, new LootBoxByRarity(
                    Rarity.Common,
                    CommonCardCount,
                    CommonCardAmountMin,
                    CommonCardAmountMax,
                    CommonCardWeight,
                    CommonCardPercent));

                cardLootBoxRarities.Add(Rarity.Uncommon, new LootBoxByRarity(                    
                    Rarity.Uncommon,
                    UncommonCardCount,
                    UncommonCardAmountMin,
                    UncommonCardAmountMax,
                    UncommonCardWeight,
                    UncommonCardPercent));

                cardLootBoxRarities.Add(Rarity.Rare, new LootBoxByRarity(
                    Rarity.Rare,
                    RareCardCount,
                    RareCardAmountMin,
                    RareCardAmountMax,
                    RareCardWeight,
                    RareCardPercent));

                cardLootBoxRarities.Add(Rarity.Legendary, new LootBoxByRarity(
                    Rarity.Legendary,
                    LegendaryCardCount,
                    LegendaryCardAmountMin,
                    LegendaryCardAmountMax,
                    LegendaryCardWeight,
                    LegendaryCardPercent));
            }
            // UnityEngine.Debug.Assert only logs; for a rarity other than the four added above,
            // the indexer below still throws KeyNotFoundException.
            Debug.Assert(cardLootBoxRarities.ContainsKey(rarity), "Rarity not exist in CardLootBoxRarities");                        

            return cardLootBoxRarities[rarity];
        }

        public LootBoxByRarity GetEquipmentLootBoxDataByRarity(Rarity rarity)
        {
            // Equipment entries pass 1 for both amount bounds, so every equipment entry carries an
            // amount range of exactly 1, unlike cards, whose bounds come from the min/max columns;
            // the count is whatever the XxxEquipmentCount value is at build time.
            if (equipmentLootBoxRarities == null)
            {
                equipmentLootBoxRarities = new Dictionary<Rarity, LootBoxByRarity>();

                equipmentLootBoxRarities.Add(Rarity.Common, new LootBoxByRarity(
                    Rarity.Common,
                    CommonEquipmentCount,
                    1,
                    1,
                    CommonEquipmentWeight,
                    CommonEquipmentPercent));

                equipmentLootBoxRarities.Add(Rarity.Uncommon, new LootBoxByRarity(
                    Rarity.Uncommon,
                    UncommonEquipmentCount,
                    1,
                    1,
                    UncommonEquipmentWeight,
                    UncommonEquipmentPercent));

                equipmentLootBoxRarities.Add(Rarity.Rare, new LootBoxByRarity(
                    Rarity.Rare,
                    RareEquipmentCount,
                    1,
                    1,
                    RareEquipmentWeight,
                    RareEquipmentPercent));

                equipmentLootBoxRarities.Add(Rarity.Legendary, new LootBoxByRarity(
                    Rarity.Legendary,
                    LegendaryEquipmentCount,
                    1,
                    1,
                    LegendaryEquipmentWeight,
                    LegendaryEquipmentPercent));
            }

            Debug.Assert(
                equipmentLootBoxRarities.ContainsKey(rarity), 
                "Rarity not exist in EquipmentLootBoxRarities");

            return equipmentLootBoxRarities[rarity];
        }

        /// <summary>
        /// Get lootbox sprite
        /// </summary>
        /// <returns>Sprite for lootbox</returns>
        public Sprite GetItemSprite()
        {
            // LootBoxImage is appended as-is, so it must hold the icon's name relative to this
            // folder; a null value yields the folder path alone.
            string assetPath = "AssetBundles/UI/LootBox/Icons/";

            return Singleton<ResourceManager>.Instance.LoadAsset<Sprite>(assetPath + this.LootBoxImage);
        }
        
        /// <summary>
        /// All four fixed amounts must be positive; one zero, as in 5, 5, 5, 0, makes this false,
        /// so a box with fewer than four fixed rewards is not treated as fixed.
        /// </summary>
        public bool IsFixedRewardsLootBox()
        {
            return FixedReward1Amount > 0 && FixedReward2Amount > 0
                && FixedReward3Amount > 0 && FixedReward4Amount > 0;
        }

        /// <summary>
        /// Read from the loot_box_symbol column; Newtonsoft matches enum names or integer values,
        /// so reordering members changes what numeric entries map to.
        /// </summary>
        public enum LootBoxSymbol
        {
            Alysha,
            Blacksmith,
            WeaponMaster,
            Cyber,
            Dawnguard,
            Ethereal,
            GachaCard,
            GachaItem,
            Horksbane,
            Talon,
            Valiant,
            GachaEvent,
        }

        /// <summary>
        /// Read from loot_box_type with the same name-or-number matching as LootBoxSymbol.
        /// </summary>
        public enum LootBoxType
        {
            Normal,
            Good,
            Amazing,
            Majestic,
            NPC,
            Gacha
        }

        /// <summary>
        /// Null until GetFixedRewardsData first runs; once it is set, the null check there keeps
        /// SetupByFixedRewardsData from running again and adding the fixed rewards to the totals a
        /// second time.
        /// </summary>
        private LootBoxFixedRewardData[] fixedRewardsData;

        public LootBoxFixedRewardData[] GetFixedRewardsData()
        {
            // Builds the array from the four parallel column groups in slot order 1 to 4, then
            // folds it into the totals; the assignment must come before the setup call because
            // setup iterates this field.
            if (fixedRewardsData == null)
            {
                fixedRewardsData = new LootBoxFixedRewardData[]
                {
                    new LootBoxFixedRewardData(
                        FixedReward1, FixedReward1Type, FixedReward1Amount),
                    new LootBoxFixedRewardData(
                        FixedReward2, FixedReward2Type, FixedReward2Amount),
                    new LootBoxFixedRewardData(
                        FixedReward3, FixedReward3Type, FixedReward3Amount),
                    new LootBoxFixedRewardData(
                        FixedReward4, FixedReward4Type, FixedReward4Amount),
                };

                SetupByFixedRewardsData();
            }
            
            return fixedRewardsData;
        }

        private void SetupByFixedRewardsData()
        {
            // Both asserts only log in Unity, so a box that is not fully fixed still gets its
            // rewards folded in below.
            Debug.Assert(IsFixedRewardsLootBox(), "Shouldn't call setup if lootbox not fixed reward.");
            Debug.Assert(fixedRewardsData != null, "Fixed rewards data cannot be null.");

            foreach (LootBoxFixedRewardData data in fixedRewardsData)
            {
                // Equipment rewards add one to the count of their rarity whatever their Amount is;
                // an equipment rarity outside the four listed changes nothing.
                if (data.Type == LootBoxFixedRewardType.Equipment)
                {
                    var equipment = data.GetEquipmentData();
                    if (equipment.Rarity == Rarity.Common)
                    {
                        CommonEquipmentCount++;
                    }
                    else if (equipment.Rarity == Rarity.Uncommon)
                    {
                        UncommonEquipmentCount++;
                    }
                    else if (equipment.Rarity == Rarity.Rare)
                    {
                        RareEquipmentCount++;
                    }
                    else if (equipment.Rarity == Rarity.Legendary)
                    {
                        LegendaryEquipmentCount++;
                    }
                }
                else if (data.Type == LootBoxFixedRewardType.SoftCurrency)
                {
                    // Currency rewards shift both bounds by the same Amount, which keeps the range
                    // width: min 50 and max 200 with Amount 100 give 150 to 300.
                    SoftCurrencyMin += data.Amount;
                    SoftCurrencyMax += data.Amount;
                }
                else if (data.Type == LootBoxFixedRewardType.HardCurrency)
                {
                    HardCurrencyMin += data.Amount;
                    HardCurrencyMax += data.Amount;
                }
                else
                {
                    // Any type other than Equipment, SoftCurrency or HardCurrency lands here and
                    // is logged, not counted.
                    Debug.LogAssertion("LootBoxFixRewardType shouldn't be None");
                }
            }            
        }
    }
}
