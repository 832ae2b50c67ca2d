/*
 * Holds the game's static configuration tables, filled from JSON through Newtonsoft's JsonProperty
 * keys, and answers lookups over them by ID, rank, rarity, level or type. Most lookups scan an
 * array with Array.Find or a loop and return the first match. Many report a missing row through
 * Debug.Assert and still return null, while a few return null with no assert at all. Two
 * dictionaries, the equipment slot map and the customization-by-slot map, are built lazily on
 * first use and then reused. Several lookups depend on table order: PVP ranks and NPC levels must
 * be sorted by ascending threshold, and AI rows must sit at index AiNumber minus one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Hope.News;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.Tutorial;
using Random = UnityEngine.Random;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary>
    /// Every table property has a private setter, and nothing in this class assigns one, so the
    /// arrays are set only during deserialization; the methods below only read them, apart from
    /// filling their own caches.
    /// </summary>
    public class GameData : BaseGameDataModel
    {
        /// <summary>
        /// Marker stored in a perk column when the equipment has nothing in that perk slot;
        /// GetAllGameDataEquipmentPerks skips any slot whose ID equals it.
        /// </summary>
        private const string perkDefault = "0";
        /// <summary>
        /// Each JsonProperty names the JSON key that fills the member below it; the attribute also
        /// lets Newtonsoft assign these properties despite their private setters.
        /// </summary>
        [JsonProperty("achievement")]
        public GameDataAchievement[] Achievements { get; private set; }
        [JsonProperty("cards")]
        public GameDataCard[] Cards { get; private set; }
        [JsonProperty("cards_level")]
        public GameDataCardLevel[] CardsLevels { get; private set; }
        [JsonProperty("cards_configuration")]
        public CardActionsConfig[] CardActionsConfigs { get; private set; }
        [JsonProperty("equipment_armor")]
        public GameDataEquipmentArmor[] EquipmentArmors { get; private set; }
        [JsonProperty("equipment_level")]
        public GameDataEquipmentLevel[] EquipmentLevels { get; private set; }
        [JsonProperty("equipment_perks")]
        public GameDataEquipmentPerk[] EquipmentPerks { get; private set; }
        [JsonProperty("equipment_weapon")]
        public GameDataEquipmentWeapon[] EquipmentWeapons { get; private set; }
        [JsonProperty("ai_equipment")]
        public AIEquipment[] AIEquipments { get; private set; }
        [JsonProperty("ai_config")]
        public AIConfig[] AIConfig { get; private set; }
        /// <summary>
        /// A single object rather than a table; card caps, preset list sizes, the tutorial card
        /// level and the skeleton names used below are all read from it.
        /// </summary>
        [JsonProperty("game_config")]
        public GameConfig GameConfig { get; private set; }
        [JsonProperty("player_level")]
        public GameDataPlayerLevel[] PlayerLevels { get; private set; }
        [JsonProperty("pvp_ranks")]
        public PVPRank[] PvpRanks { get; private set; }
        [JsonProperty("loot_box")]
        public GameDataLootbox[] LootBoxes { get; private set; }
        [JsonProperty("shop_loot_box")]
        public GameDataShopLootBox[] ShopLootBox { get; private set; }
        [JsonProperty("soft_currency_shop")]
        public GameDataSoftCurrencyShop[] SoftCurrencyShop { get; private set; }
        [JsonProperty("currencies")]
        public GameDataCurrency[] Currencies { get; private set; }
        [JsonProperty("inventory_slots")]
        public GameDataInventorySlot[] InventorySlots { get; private set; }
        [JsonProperty("quests")]
        public GameDataQuest[] Quests { get; private set; }
        [JsonProperty("character_customization")]
        public GameDataCharacterCustomization[] CharacterCustomizations { get; private set; }
        [JsonProperty("emote")]
        public GameDataEmote[] Emotes { get; private set; }
        [JsonProperty("execution")]
        public GameDataExecution[] Executions { get; private set; }
        [JsonProperty("npc_level")]
        public GameDataNpcLevel[] NpcLevels { get; private set; }
        [JsonProperty("clan_badge")]
        public GameDataClanBadge[] ClanBadges { get; private set; }
        [JsonProperty("clan_strength")]
        public ClanStrengthData[] ClanStrength { get; private set; }
        [JsonProperty("country")]
        public GameDataCountry[] Countries { get; private set; }
        [JsonProperty("chat_activity")]
        public ChatActivity[] ChatActivity { get; private set; }
        [JsonProperty("card_shuffling")]
        public DeckRarityChance[] DeckRarityChances { get; private set; }
        [JsonProperty("tournament_data_liveops")]
        public TournamentDataLiveOps[] TournamentDataLiveOps { get; private set; }
        [JsonProperty("tournament_round_reward_liveops")]
        public TournamentRoundRewardLiveOps[] TournamentRoundRewardLiveOps { get; private set; }
        [JsonProperty("tournament_end_reward_liveops")]
        public TournamentEndRewardLiveOps[] TournamentEndRewardLiveOps { get; private set; }
        [JsonProperty("tournament_rule_liveops")]
        public TournamentRuleLiveops[] TournamentRuleLiveOps { get; private set; }
        [JsonProperty("tournament_special_mode_liveops")]
        public TournamentSpecialModeLiveops[] TournamentSpecialModeLiveOps { get; private set; }
        [JsonProperty("tournament_rule")]
        public TournamentRuleData[] TournamentRuleData { get; private set; }
        [JsonProperty("tournament_special_mode")]
        public TournamentSpecialModeData[] TournamentSpecialModeData { get; private set; }
        [JsonProperty("news")]
        public NewsData[] NewsDatas { get; private set; }
        [JsonProperty("active_news_type_array")]
        public NewsType[] ActiveNewsType { get; private set; }
        /// <summary>
        /// Private, yet still filled from JSON through its JsonProperty; callers reach it only
        /// through GetTutorialCheckpoints, which groups it by set.
        /// </summary>
        [JsonProperty("tutorial_check_point")]
        private TutorialCheckpointData[] tutorialCheckpoints;

        /// <summary>
        /// Lazy cache from equipment ID to slot type, covering weapons and armors together and
        /// filled by PrepareEquipmentSlot; it has no JsonProperty, so it is not read from the JSON.
        /// </summary>
        private Dictionary<string, EquipmentSlotType> slotTypeByEquipmentID;
        /// <summary>
        /// Lazy cache that groups CharacterCustomizations by PresetSlot; it is built on the first
        /// GetCharacterCustomizationBySlot call and reused after that.
        /// </summary>
        private Dictionary<CharacterCustomizationSlot, List<GameDataCharacterCustomization>> characterCustomizationSlots;

        public GameDataCountry GetGameDataCountryInternational()
        {
            // Looks up the row whose CountryCode is the literal INTERNATIONAL, using the same
            // linear scan as any other code.
            return GetGameDataCountry("INTERNATIONAL");
        }
        /// <summary>
        /// Compares CountryCode exactly and case-sensitively, returning the first match; when no
        /// country matches it returns null without any assert.
        /// </summary>
        public GameDataCountry GetGameDataCountry(string countryCode)
        {
            for (int i = 0; i < Countries.Length; i++)
            {
                if (Countries[i].CountryCode == countryCode)
                {
                    return Countries[i];
                }
            }

            return null;
        }

        public List<GameDataClanBadge> GetClanBadgesCrests()
        {
            return GetClanBadgesByType(GameDataClanBadge.Type.Crest);
        }

        public List<GameDataClanBadge> GetClanBadgesColors()
        {
            return GetClanBadgesByType(GameDataClanBadge.Type.Color);
        }

        /// <summary>
        /// Builds a fresh list on each call and keeps ClanBadges order. When no badge has the type,
        /// it returns an empty list rather than null, and changes to the list do not touch the
        /// table.
        /// </summary>
        public List<GameDataClanBadge> GetClanBadgesByType(GameDataClanBadge.Type type)
        {
            List<GameDataClanBadge> result = new List<GameDataClanBadge>();

            for (int i = 0; i < ClanBadges.Length; i++)
            {
                if (ClanBadges[i].GetClanBadgeType() == type)
                {
                    result.Add(ClanBadges[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike most lookups here, a missing badge ID returns null with no assert.
        /// </summary>
        public GameDataClanBadge GetClanBadgesById(string id)
        {
            for (int i = 0; i < ClanBadges.Length; i++)
            {
                if (ClanBadges[i].BadgeId == id)
                {
                    return ClanBadges[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Searches weapons before armors, so an ID found in both tables resolves to the weapon.
        /// The final assert only reports a miss, and null is still returned.
        /// </summary>
        public GameDataEquipment GetGameDataEquipmentById(string ID)
        {
            GameDataEquipmentWeapon weapon = Array.Find(EquipmentWeapons, element => element.ID == ID);
            if (weapon != null)
            {
                return weapon;
            }

            GameDataEquipmentArmor armor = Array.Find(EquipmentArmors, element => element.ID == ID);
            if (armor != null)
            {
                return armor;
            }

            Debug.Assert(false, "Cannot find GameDataEquipment for this ID: " + ID);
            return null;
        }

        /// <summary>
        /// The result holds weapons first and then armors, each in table order; when nothing
        /// unlocks at the rank it is an empty list.
        /// </summary>
        public List<GameDataEquipment> GetGameDataEquipmentsByRank(int rank)
        {
            List<GameDataEquipment> results = new List<GameDataEquipment>();
            results.AddRange(Array.FindAll(EquipmentWeapons, element => element.UnlockAtPVPRank == rank));
            results.AddRange(Array.FindAll(EquipmentArmors, element => element.UnlockAtPVPRank == rank));
            return results;
        }

        public GameDataEquipmentWeapon GetEquipmentWeaponById(string ID)
        {
            GameDataEquipmentWeapon weapon = Array.Find(EquipmentWeapons, element => element.ID == ID);
            // The assert only reports a missing ID in the Unity log; the null weapon is still
            // returned to the caller.
            Debug.Assert(weapon != null, string.Format("Invalid weapon ID: {0}", ID));
            return weapon;
        }

        public GameDataCard GetGameDataCardById(string ID)
        {
            GameDataCard gameDataCard = Array.Find(Cards, element => element.ID == ID);
            Debug.Assert(gameDataCard != null, string.Format("Invalid card ID: {0}", ID));
            return gameDataCard;
        }

        public GameDataCard[] GetGameDataCardsByRank(int rank)
        {
            // Array.FindAll returns an empty array, not null, when no card unlocks at the rank.
            GameDataCard[] gameDataCards = Array.FindAll(Cards, element => element.UnlockRank == rank);
            Debug.Assert(gameDataCards != null);
            return gameDataCards;
        }

        public GameDataEmote GetGameDataEmoteById(string ID)
        {
            GameDataEmote gameDataEmote = Array.Find(Emotes, element => element.ID == ID);
            UnityEngine.Debug.Assert(gameDataEmote != null, string.Format("Emote [{0}] not found in gamedata", ID));
            return gameDataEmote;
        }

        public GameDataExecution GetGameDataExecutionByWeaponType(WeaponType weaponType, Rarity rarity)
        {
            // A row matches only when both weapon type and rarity are equal; the first such row is
            // returned.
            GameDataExecution gameDataExecution = Array.Find(Executions, element => element.WeaponType == weaponType && element.Rarity == rarity);
            UnityEngine.Debug.Assert(gameDataExecution != null, string.Format("Execution [{0}, {1}] not found in gamedata", weaponType, rarity));
            return gameDataExecution;
        }

        /// <summary>
        /// The card level table is keyed by level alone, and each row holds data for every rarity,
        /// so the rarity is applied through GetDataByRarity after the row is found. A row for the
        /// level must exist, because result is used directly after the assert.
        /// </summary>
        public GameDataCardLevelByRarity GetCardLevelByLevelAndRarity(Rarity rarity, long level)
        {
            GameDataCardLevel result =
                Array.Find(CardsLevels, element => element.Level == level);
            Debug.Assert(result != null, string.Format("Invalid card rarity-level, rarity: {0}, level: {1}", rarity, level));
            return result.GetDataByRarity(rarity);
        }

        /// <summary>
        /// Unlike card levels, equipment levels have one row per level and rarity pair, so the
        /// search matches both.
        /// </summary>
        public GameDataEquipmentLevel GetEquipmentLevelByLevelAndRarity(Rarity rarity, long level)
        {
            GameDataEquipmentLevel result =
                Array.Find(EquipmentLevels, element => element.Level == level && element.Rarity == rarity);
            Debug.Assert(result != null, string.Format("Invalid equipment rarity-level, rarity: {0}, level: {1}", rarity, level));
            return result;
        }

        public GameDataEquipmentPerk GetEquipmentPerkById(string ID)
        {
            GameDataEquipmentPerk perk = Array.Find(EquipmentPerks, element => element.ID == ID);
            Debug.Assert(perk != null, string.Format("Perk ID {0} not found", ID));
            return perk;
        }

        /// <summary>
        /// Collects up to three perks in a fixed order, uncommon, rare and then legendary, and
        /// skips any slot that holds perkDefault. Example: perk columns "0", "p2" and "p3" give a
        /// two-item list, p2 then p3.
        /// </summary>
        public List<GameDataEquipmentPerk> GetAllGameDataEquipmentPerks(GameDataEquipment gameDataEquipment)
        {
            var perks = new List<GameDataEquipmentPerk>();

            if (gameDataEquipment.PerkOneUncommon != perkDefault)
            {
                perks.Add(
                    Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData
                        .GetEquipmentPerkById(gameDataEquipment.PerkOneUncommon)
                );
            }

            if (gameDataEquipment.PerkTwoRare != perkDefault)
            {
                perks.Add(
                    Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData
                        .GetEquipmentPerkById(gameDataEquipment.PerkTwoRare)
                );
            }

            if (gameDataEquipment.PerkThreeLegendary != perkDefault)
            {
                perks.Add(
                    Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData
                        .GetEquipmentPerkById(gameDataEquipment.PerkThreeLegendary)
                );
            }

            return perks;
        }

        public GameDataEquipmentArmor GetEquipmentArmorById(string ID)
        {
            GameDataEquipmentArmor armor = Array.Find(EquipmentArmors, element => element.ID == ID);
            Debug.Assert(armor != null, string.Format("Invalid equipment ID: {0}", ID));
            return armor;
        }

        /// <summary>
        /// allowNull only silences the assert; an absent level returns null either way.
        /// </summary>
        public GameDataPlayerLevel GetPlayerLevelByLevel(int level, bool allowNull = false)
        {
            GameDataPlayerLevel result = Array.Find(PlayerLevels, element => element.PlayerLevel == level);
            Debug.Assert(allowNull || result != null, string.Format("Invalid player level: {0}", level));
            return result;
        }

        public GameDataQuest GetGameDataQuestByID(string ID)
        {
            GameDataQuest result = Array.Find(Quests, item => item.ID == ID);
            Debug.Assert(result != null);
            return result;
        }
        /// <summary>
        /// A tutorial quest is an Event-type quest with the given QuestOrder; quests of any other
        /// type with the same order are ignored.
        /// </summary>
        public GameDataQuest GetGameDataTutorialQuestByOrder(int questOrder)
        {
            GameDataQuest result = Array.Find(Quests, item =>
                item.QuestType == QuestType.Event && item.QuestOrder == questOrder);
            Debug.Assert(result != null, string.Format("Tutorial Quest Order[{0}] not found", questOrder));
            return result;
        }

        /// <summary>
        /// The level must exist in PlayerLevels, because the returned row is read directly.
        /// </summary>
        public long GetMinimumXPRequireToLevelUp(int level)
        {
            return GetPlayerLevelByLevel(level).MinimumExperienceRequired;
        }

        /// <summary>
        /// Maps each of the four rarities to its cap in GameConfig; any other rarity value is
        /// reported through the assert and yields 0.
        /// </summary>
        public int GetCardCollectingLimitAmount(GameDataCard gameDataCard)
        {
            if (gameDataCard.Rarity == Rarity.Common)
            {
                return GameConfig.MaxCommonCard;
            }

            if (gameDataCard.Rarity == Rarity.Uncommon)
            {
                return GameConfig.MaxUncommonCard;
            }

            if (gameDataCard.Rarity == Rarity.Rare)
            {
                return GameConfig.MaxRareCard;
            }

            if (gameDataCard.Rarity == Rarity.Legendary)
            {
                return GameConfig.MaxLegendaryCard;
            }

            Debug.Assert(false, "Cannot find Collecting amount limit for this card :" + gameDataCard.ID);
            return 0;
        }

        /// <summary>
        /// Takes the last row as the cap, so PlayerLevels must be non-empty and ordered by
        /// ascending level. Example: rows for levels 1 to 30 give 30.
        /// </summary>
        public int GetPlayerLevelCap()
        {
            return PlayerLevels[PlayerLevels.Length - 1].PlayerLevel;
        }

        /// <summary>
        /// Reads HP from the player level row, which must exist for the given level.
        /// </summary>
        public long GetCharacterHp(int level)
        {
            return GetPlayerLevelByLevel(level).HP;
        }

        /// <summary>
        /// PrepareEquipmentSlot must run first so the slot map exists. The slot type then picks the
        /// table: a Weapon slot goes to the weapon lookup, and every other slot type is looked up
        /// as armor.
        /// </summary>
        public GameDataEquipment GetGameDataEquipmentByPlayerEquipment(PlayerEquipment playerEquipment)
        {
            PrepareEquipmentSlot();
            Debug.Assert(slotTypeByEquipmentID.ContainsKey(playerEquipment.GameDataID), "Missing Equipment data");
            if (slotTypeByEquipmentID[playerEquipment.GameDataID] == EquipmentSlotType.Weapon)
            {
                return GetEquipmentWeaponById(playerEquipment.GameDataID);
            }

            return GetEquipmentArmorById(playerEquipment.GameDataID);
        }

        public GameDataLootbox GetGameDataLootBoxByID(string id)
        {
            GameDataLootbox gameDataLootbox = Array.Find(LootBoxes, element => element.Id == id);
            Debug.Assert(gameDataLootbox != null, "GameData loot box not found");
            return gameDataLootbox;
        }

        /// <summary>
        /// Returns every loot box tied to the PVP rank, or an empty array when there is none.
        /// </summary>
        public GameDataLootbox[] GetGameDataLootBoxByRank(int rank)
        {
            GameDataLootbox[] gameDataLootbox = Array.FindAll(LootBoxes, element => element.PvpRank == rank);
            Debug.Assert(gameDataLootbox != null, "Shop loot box data not found");
            return gameDataLootbox;
        }

        public GameDataShopLootBox[] GetGameDataShopLootBoxByCategory(LootBoxCategory category)
        {
            GameDataShopLootBox[] gameDataLootbox = Array.FindAll(ShopLootBox, element => element.Category == category);
            Debug.Assert(gameDataLootbox != null, "Shop loot box data not found");
            return gameDataLootbox;
        }

        /// <summary>
        /// Both category and rank must match; the first matching loot box wins.
        /// </summary>
        public GameDataLootbox GetGameDataLootBoxByCategoryAndRank(LootBoxCategory category, int pvpRank)
        {
            GameDataLootbox gameDataLootbox = Array.Find(LootBoxes, element => element.Category == category && element.PvpRank == pvpRank);
            Debug.Assert(gameDataLootbox != null, "GameData loot box not found");
            return gameDataLootbox;
        }

        /// <summary>
        /// Linear scan for an exact Rank value; when none matches it returns null without an
        /// assert.
        /// </summary>
        public PVPRank GetPVPRankByValue(int rank)
        {
            for (int i = 0; i < PvpRanks.Length; i++)
            {
                if (PvpRanks[i].Rank == rank)
                {
                    return PvpRanks[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Walks adjacent pairs of PvpRanks, which must be sorted by ascending PVPRatingRequire,
        /// and returns the rank whose band from its own threshold up to the next threshold holds
        /// the rating. Example: with thresholds 0, 100 and 250, a rating of 150 stops at index 1,
        /// and 300 passes every band. A rating below the first threshold also passes every band.
        /// </summary>
        public PVPRank GetPVPRankByRating(long rating)
        {
            for (int i = 0; i < PvpRanks.Length - 1; i++)
            {
                int currentRank = PvpRanks[i].PVPRatingRequire;
                int nextRank = PvpRanks[i + 1].PVPRatingRequire;

                if (rating >= currentRank && rating < nextRank)
                {
                    return PvpRanks[i];
                }
            }
            // The top rank has no upper bound, so any rating at or above its threshold ends here.
            // With a single rank the loop never runs and that rank is returned.
            PVPRank result = PvpRanks[PvpRanks.Length - 1];
            Debug.Assert(rating >= result.PVPRatingRequire);
            return result;
        }

        /// <summary>
        /// Returns the first rank whose Scene matches.
        /// </summary>
        public PVPRank GetPVPRankByScene(PVPRank.PVPScene scene)
        {
            PVPRank result = Array.Find(PvpRanks, element => element.Scene == scene);
            Debug.Assert(result != null, "Shop loot box data not found");
            return result;
        }

        public PVPRank[] GetPVPRanksByScene(PVPRank.PVPScene scene)
        {
            PVPRank[] list = Array.FindAll(PvpRanks, element => element.Scene == scene);
            Debug.Assert(list != null, "Shop loot box data not found");
            return list;
        }

        /// <summary>
        /// Builds the folder from the gender string as given, so "ch_gender_m" gives
        /// AssetBundles/Characters/ch_gender_m_generic/ followed by GameConfig.MaleSkeletonName.
        /// ToLower changes only the folder, while the switch compares case-sensitively, so an
        /// upper-case code still reaches the default branch. A null gender throws at ToLower before
        /// the switch is reached.
        /// </summary>
        public string GetFullSkeletonAssetPath(string gender)
        {
            string PATH_Minion = "AssetBundles/Characters/minion/Prefabs_Minion/minion";
            string PATH_Normal = "AssetBundles/Characters/" + gender.ToLower() + "_generic/";

            switch (gender)
            {
                case "ch_gender_m":
                {
                    return PATH_Normal + GameConfig.MaleSkeletonName;
                }
                case "ch_gender_f":
                {
                    return PATH_Normal + GameConfig.FemaleSkeletonName;
                }
                case "minion":
                {
                    return PATH_Minion;
                }
                default :
                {
                    Debug.Assert(false, "Invalid gender!");
                    return null;
                }

            }
        }

        /// <summary>
        /// Returns the first currency row with the given CurrencyID.
        /// </summary>
        public GameDataCurrency GetGameDataCurrencyByID(CurrencyID id)
        {
            GameDataCurrency result = Array.Find(Currencies, data => data.CurrencyID == id);
            Debug.Assert(result != null, "Currency ID not found");
            return result;
        }


        /// <summary>
        /// The first call groups every customization by PresetSlot, keeping table order within each
        /// list, and later calls reuse that cache. The cached list itself is returned. A slot with
        /// no customizations is never added as a key, so the indexer throws KeyNotFoundException
        /// for it.
        /// </summary>
        public IEnumerable<GameDataCharacterCustomization> GetCharacterCustomizationBySlot(CharacterCustomizationSlot slot)
        {
            if (characterCustomizationSlots == null)
            {
                characterCustomizationSlots = new Dictionary<CharacterCustomizationSlot, List<GameDataCharacterCustomization>>();

                foreach (var customization in CharacterCustomizations)
                {
                    if (characterCustomizationSlots.ContainsKey(customization.PresetSlot) == false)
                    {
                        characterCustomizationSlots.Add(customization.PresetSlot, new List<GameDataCharacterCustomization>());
                    }

                    characterCustomizationSlots[customization.PresetSlot].Add(customization);
                }
            }

            return characterCustomizationSlots[slot];
        }

        public GameDataCharacterCustomization GetCharacterCustomizationByID(string id)
        {
            GameDataCharacterCustomization result = Array.Find(CharacterCustomizations, x => x.PresetID == id);
            Debug.Assert(result != null, "Cannot find character customization id : " + id);
            return result;
        }

        /// <summary>
        /// Picks the attack, defense or support part of the card's action config according to the
        /// card type; any other type returns Idle without looking the config up. The config must
        /// exist for attack, defense and support cards, since its member is read directly.
        /// </summary>
        public TaltaTix.Hope.Battle.AnimationState GetAnimationState(GameDataCard gameDataCard)
        {
            if (gameDataCard.CardType == CardType.Attack)
            {
                return GetCardActionsConfig(gameDataCard.ID).AttackType.AnimationState;
            }
            if (gameDataCard.CardType == CardType.Defense)
            {
                return GetCardActionsConfig(gameDataCard.ID).DefenseType.AnimationState;
            }
            if (gameDataCard.CardType == CardType.Support)
            {
                return GetCardActionsConfig(gameDataCard.ID).SupportType.AnimationState;
            }

            return TaltaTix.Hope.Battle.AnimationState.Idle;
        }

        public CardActionsConfig GetCardActionsConfig(string cardGameDataId)
        {
            // Matches the config on GameDataID against the card's ID; the first match is used.
            CardActionsConfig cardActionsConfig = Array.Find(CardActionsConfigs, config => (config.GameDataID == cardGameDataId));
            Debug.Assert(cardActionsConfig != null);
            return cardActionsConfig;
        }
        /// <summary>
        /// Builds the ID-to-slot map only once. Dictionary.Add throws ArgumentException on a
        /// repeated key, so equipment IDs must be unique across weapons and armors taken together.
        /// </summary>
        private void PrepareEquipmentSlot()
        {
            if (slotTypeByEquipmentID == null)
            {
                slotTypeByEquipmentID = new Dictionary<string, EquipmentSlotType>();

                foreach (GameDataEquipmentWeapon weapon in EquipmentWeapons)
                {
                    slotTypeByEquipmentID.Add(weapon.ID, weapon.SlotID);
                }

                foreach (GameDataEquipmentArmor armor in EquipmentArmors)
                {
                    slotTypeByEquipmentID.Add(armor.ID, armor.SlotID);
                }
            }
        }

        /// <summary>
        /// NpcLevels must be sorted by ascending RequiredXp. The loop keeps the level of the last
        /// row whose threshold the XP reaches and stops at the first threshold it doesn't reach.
        /// Example: thresholds 0, 100 and 300 for levels 1, 2 and 3 with 150 XP give level 2. XP
        /// below every threshold, or an empty table, leaves the default of 1.
        /// </summary>
        public long GetNpcLevelByXp(long value)
        {
            long result = 1;
            for (var i = 0; i < NpcLevels.Length; i++)
            {
                if (value < NpcLevels[i].RequiredXp)
                {
                    break;
                }
                result = NpcLevels[i].Level;
            }

            return result;
        }

        /// <summary>
        /// Treats the row at index N-1 as level N, so the table must hold one row per level,
        /// counting up from 1; a level past the end returns 0. Example: level 3 reads index 2.
        /// </summary>
        public long GetNpcXpByLevel(long level)
        {
            GameDataNpcLevel[] npcLevels =
                Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.NpcLevels;
            long levelIndex = level - 1;
            if (levelIndex < npcLevels.Length)
            {
                return npcLevels[levelIndex].RequiredXp;
            }

            return 0;
        }

        /// <summary>
        /// AI ids start at 1, and AIEquipments must be ordered so that the row at index i has
        /// AiNumber i+1; id 4 reads index 3. All eight cards share the row's CardLevel, narrowed to
        /// int, and eight are always built; PresetCardAmount only sets the list's starting
        /// capacity.
        /// </summary>
        public List<PlayerCard> GetAICardsByID(int id)
        {
            Debug.Assert(id >= 1 && id - 1 < AIEquipments.Length, "AI id is out of range!");
            Debug.Assert(AIEquipments[id - 1].AiNumber == id, "AI data are not ordered!");

            AIEquipment aiEquipment = AIEquipments[id - 1];

            return new List<PlayerCard>(GameConfig.PresetCardAmount)
            {
                new PlayerCard(aiEquipment.CardDeck1, (int)aiEquipment.CardLevel),
                new PlayerCard(aiEquipment.CardDeck2, (int)aiEquipment.CardLevel),
                new PlayerCard(aiEquipment.CardDeck3, (int)aiEquipment.CardLevel),
                new PlayerCard(aiEquipment.CardDeck4, (int)aiEquipment.CardLevel),
                new PlayerCard(aiEquipment.CardDeck5, (int)aiEquipment.CardLevel),
                new PlayerCard(aiEquipment.CardDeck6, (int)aiEquipment.CardLevel),
                new PlayerCard(aiEquipment.CardDeck7, (int)aiEquipment.CardLevel),
                new PlayerCard(aiEquipment.CardDeck8, (int)aiEquipment.CardLevel)
            };
        }

        /// <summary>
        /// Uses the same 1-based, ordered indexing as GetAICardsByID. The six equipment pieces get
        /// slot numbers 1 to 6 in order, each with its equipment ID and a default stat.
        /// </summary>
        public List<PlayerEquipment> GetAIEquipmentsByID(int id)
        {
            Debug.Assert(id >= 1 && id - 1 < AIEquipments.Length, "AI ID is out of range!");
            Debug.Assert(AIEquipments[id - 1].AiNumber == id, "AI data are not ordered!");

            AIEquipment aiEquipment = AIEquipments[id - 1];

            // The default stat comes from the level 1 equipment row for the item's rarity:
            // AttackValueMin for weapons and ArmorValueMin for anything else, later narrowed to
            // int.
            Func<string, long> getDefaultValue = (equipmentId) =>
            {
                GameDataEquipment data = GetGameDataEquipmentById(equipmentId);
                if (data is GameDataEquipmentWeapon)
                {
                    return GetEquipmentLevelByLevelAndRarity(data.Rarity, 1).AttackValueMin;
                }
                else
                {
                    return GetEquipmentLevelByLevelAndRarity(data.Rarity, 1).ArmorValueMin;
                }
            };

            return new List<PlayerEquipment>(GameConfig.PresetEquipmentAmount)
            {
                new PlayerEquipment(1, aiEquipment.EquipmentSlot1, (int)getDefaultValue(aiEquipment.EquipmentSlot1)),
                new PlayerEquipment(2, aiEquipment.EquipmentSlot2, (int)getDefaultValue(aiEquipment.EquipmentSlot2)),
                new PlayerEquipment(3, aiEquipment.EquipmentSlot3, (int)getDefaultValue(aiEquipment.EquipmentSlot3)),
                new PlayerEquipment(4, aiEquipment.EquipmentSlot4, (int)getDefaultValue(aiEquipment.EquipmentSlot4)),
                new PlayerEquipment(5, aiEquipment.EquipmentSlot5, (int)getDefaultValue(aiEquipment.EquipmentSlot5)),
                new PlayerEquipment(6, aiEquipment.EquipmentSlot6, (int)getDefaultValue(aiEquipment.EquipmentSlot6))
            };
        }

        /// <summary>
        /// Returns the raw AI row under the same 1-based, ordered-table precondition.
        /// </summary>
        public AIEquipment GetAIEquipmentDataByID(int id)
        {
            Debug.Assert(id >= 1 && id - 1 < AIEquipments.Length, "AI ID is out of range!");
            Debug.Assert(AIEquipments[id - 1].AiNumber == id, "AI data are not ordered!");

            return AIEquipments[id - 1];
        }

        /// <summary>
        /// Puts each card that has a TutorialCardOrder at index order minus one, so orders must lie
        /// between 1 and PresetCardAmount; for example, order 2 lands at index 1. Positions that no
        /// card claims stay null in the returned list, and when two cards share an order the later
        /// one in Cards wins. Every tutorial card gets GameConfig.TutorialCardLevel.
        /// </summary>
        public List<PlayerCard> GetTutorialCards()
        {
            PlayerCard[] result = new PlayerCard[GameConfig.PresetCardAmount];
            for (int i = 0; i < Cards.Length; i++)
            {
                if (Cards[i].TutorialCardOrder.HasValue)
                {
                    result[Cards[i].TutorialCardOrder.Value - 1] = new PlayerCard(Cards[i].ID, GameConfig.TutorialCardLevel);
                }
            }
            return new List<PlayerCard>(result);
        }

        /// <summary>
        /// Finds the given rank among PvpRanks with == and reads its daily donation limit. If the
        /// rank is not found, 0 is returned; a missing rank or a limit that is not positive is only
        /// reported through the assert.
        /// </summary>
        public int GetMaximumDonationAmountPerDay(PVPRank pvpRank)
        {

            int result = 0;
            foreach (PVPRank rank in PvpRanks)
            {
                if (rank == pvpRank)
                {
                    result = rank.DailyCardDonationLimit;
                    break;
                }
            }
            Debug.Assert(result > 0, "Something is wrong with DonationaAmountPerDay");
            return result;
        }

        /// <summary>
        /// Builds a new dictionary on every call instead of caching it. Checkpoints are grouped by
        /// Set, keeping their table order within each set, and an empty table yields an empty
        /// dictionary.
        /// </summary>
        public Dictionary<TutorialSetType, List<TutorialCheckpointData>> GetTutorialCheckpoints()
        {
            Dictionary<TutorialSetType, List<TutorialCheckpointData>> checkpoints = new Dictionary<TutorialSetType, List<TutorialCheckpointData>>();

            for (int i = 0; i < tutorialCheckpoints.Length; i++)
            {
                List<TutorialCheckpointData> list;
                if (!checkpoints.TryGetValue(tutorialCheckpoints[i].Set, out list))
                {
                    list = new List<TutorialCheckpointData>();
                    checkpoints.Add(tutorialCheckpoints[i].Set, list);
                }

                list.Add(tutorialCheckpoints[i]);
            }

            return checkpoints;
        }

        /// <summary>
        /// Returns the first rule LiveOps row whose LiveOpsID matches, or null after the assert.
        /// </summary>
        public TournamentRuleLiveops GetTournamentRuleLiveOpsByID(string liveOpsID)
        {
            TournamentRuleLiveops tournamentRuleLiveops = Array.Find(TournamentRuleLiveOps, element => element.LiveOpsID == liveOpsID);
            UnityEngine.Debug.Assert(tournamentRuleLiveops != null, string.Format("Tournament rule LiveOps ID {0} not found", liveOpsID));
            return tournamentRuleLiveops;
        }

        /// <summary>
        /// Resolves each ID in input order through the single lookup. An unknown ID adds a null
        /// entry after its assert, so the array is always as long as the ID sequence.
        /// </summary>
        public TournamentRuleLiveops [] GetTournamentRulesLiveOpsByIDs(IEnumerable<string> rulesLiveopsIDs)
        {
            var tournamentRulesLiveops = new List<TournamentRuleLiveops>();
            foreach (var id in rulesLiveopsIDs)
            {
                tournamentRulesLiveops.Add(GetTournamentRuleLiveOpsByID(id));
            }
            return tournamentRulesLiveops.ToArray();
        }

        public TournamentSpecialModeLiveops GetTournamentSpecialModeLiveOpsByID(string liveOpsID)
        {
            TournamentSpecialModeLiveops tournamentSpecialModeLiveops = Array.Find(TournamentSpecialModeLiveOps, element => element.LiveOpsID == liveOpsID);
            UnityEngine.Debug.Assert(tournamentSpecialModeLiveops != null, string.Format("Tournament special mode LiveOps ID {0} not found", liveOpsID));
            return tournamentSpecialModeLiveops;
        }

        /// <summary>
        /// Same ordering and null behavior as GetTournamentRulesLiveOpsByIDs, applied to special
        /// modes.
        /// </summary>
        public TournamentSpecialModeLiveops[] GetTournamentSpecialModesLiveOpsByIDs(IEnumerable<string> specialModesLiveOpsIDs)
        {
            var tournamentSpecialModesLiveops = new List<TournamentSpecialModeLiveops>();
            foreach (var id in specialModesLiveOpsIDs)
            {
                tournamentSpecialModesLiveops.Add(GetTournamentSpecialModeLiveOpsByID(id));
            }
            return tournamentSpecialModesLiveops.ToArray();
        }

        /// <summary>
        /// Rule data is matched on RuleID; the first match wins.
        /// </summary>
        public TournamentRuleData GetTournamentRuleDataByID(string id)
        {
            var tournamentRuleData = Array.Find(TournamentRuleData, element => element.RuleID == id);
            Debug.Assert(tournamentRuleData != null, string.Format("Rule's id [{0}] not exist in GameData", id));
            return tournamentRuleData;
        }

        /// <summary>
        /// Special mode data is matched on SpecialModeID; the first match wins.
        /// </summary>
        public TournamentSpecialModeData GetTournamentSpecialModeDataByID(string id)
        {
            var tournamentSpecialModeData = Array.Find(TournamentSpecialModeData, element => element.SpecialModeID == id);
            Debug.Assert(tournamentSpecialModeData != null, string.Format("SpecialMode's id [{0}] not exist in GameData", id));
            return tournamentSpecialModeData;
        }
    }
}
