/*
 * Defines the parameter key strings sent with analytics events, along with a few fixed values and
 * format templates. Static helpers fill those templates to build keys for equipment parts,
 * rarities and card positions. The class holds no state; every helper is a pure string.Format over
 * a constant. The string values are what the analytics backend receives, so renaming a C# constant
 * is harmless, but editing its value changes the reported key.
 */
using System;
using UnityEngine;

using TaltaTix.Utilities;
using TaltaTix.Analytics;
using TaltaTix.UserAuthentication;

using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainMenu;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Analytics
{
	public static class HopeAnalyticsParams
	{
		//Common parameters
		public const string UserCountry = "userCountry";
		/// <summary>
		/// Plain keys are used directly as dictionary keys in event parameters, for example
		/// HopeAnalyticsParams.AchievementID in the achievement module.
		/// </summary>
		public const string LevelUpName = "levelUpName";
		public const string XPEarned = "xpEarned";
		public const string UserLevel = "userLevel";
		public const string PrevUserLevel = "prevUserLevel";
		public const string BattleType = "battleType";
		public const string AIEnemy = "aiEnemy";
		public const string PVPRank = "pvpRank";
		public const string PVPRating = "pvpRating";
		public const string PVPRatingChange = "pvpRatingChange";
		public const string MatchmakingTime = "matchmakingTime";
		public const string SceneName = "sceneName";
		public const string GraphicQuality = "graphicQuality";
		public const string NetworkType = "networkType";
		public const string BattleResult = "battleResult";
		public const string EmoteID = "emoteID";
		public const string EmoteCount = "emoteCount";
		public const string IsEmoteOwned = "isEmoteOwned";
		public const string IsEmoteEquipped = "isEmoteEquipped";
		public const string CharacterFaceStyleID = "characterFaceStyleID";
		public const string CharacterHairColorID = "characterHairColorID";
		public const string CharacterEyeColorID = "characterEyeColorID";
		public const string CharacterSkinColorID = "characterSkinColorID";
		public const string CharacterGender = "characterGender";
		public const string ShopViewCount = "shopViewCount";
		public const string PreviewCount = "previewCount";
		public const string IsPaidSession = "isPaidSession";
		public const string ProductID = "productID";
		public const string RewardID = "rewardID";
		public const string StoreProductID = "storeProductID";
		public const string PurchaseType = "purchaseType";
		public const string IsFirstTime = "isFirstTime";
		public const string IsSpecialOffer = "isSpecialOffer";

		/// <summary>
		/// The {0} slot is filled by string.Format, so formatting RoundResultFormat with 1 gives
		/// "roundResult1" and RoundOvertimeFormat with 2 gives "isRoundOvertime2".
		/// </summary>
		public const string RoundResultFormat = "roundResult{0}";
		public const string RoundOvertimeFormat = "isRoundOvertime{0}";
		public const string CardID = "cardID";
		public const string CardLevel = "cardLevel";
		public const string CardIsMaxLevel = "cardIsMaxLevel";
		public const string CardSuccess = "cardSuccess";
		public const string CardBlocked = "cardBlocked";
		public const string CardDodged = "cardDodged";
		public const string CardType = "cardType"; // Attack/Defense
		public const string CardDefenseCategory = "cardDefCategory"; // Air/Ground (for defense card)
		public const string EnemyCardID = "enemyCardID";
		public const string EnemyCardLevel = "enemyCardLevel";
		public const string EnemyCardDefenseCategory = "enemyCardDefCategory"; // Air/Ground (for defense card)
		public const string EnemyCardSuccess = "enemyCardSuccess"; //Did enemy card succeed
		public const string FinalDamage = "finalDamage";
		public const string IsSpecialAttack = "isSpecialAttack";
		public const string AverageFPS = "averageFPS";
		public const string MinFPS = "minFPS";
		public const string MaxFPS = "maxFPS";
		public const string AveragePhotonRT = "averagePhotonRT";
		public const string MinPhotonRT = "minPhotonRT";
		public const string MaxPhotonRT = "maxPhotonRT";
		public const string PhotonRegion = "photonRegion";
		public const string PlayerRegion = "playerRegion";
		public const string Platform = "platform";
		
		/// <summary>
		/// The Prev, Change and Cost variants describe the same currency at different points. The
		/// achievement module, for instance, reports SoftCurrencyChange as the new balance minus
		/// the old one.
		/// </summary>
		public const string SoftCurrency = "softCurrency";
		public const string HardCurrency = "hardCurrency";
		public const string PrevSoftCurrency = "prevSoftCurrency";
		public const string SoftCurrencyChange = "softCurrencyChange";
		public const string SoftCurrencyCost = "softCurrencyCost";
		public const string PrevHardCurrency = "prevHardCurrency";
		public const string HardCurrencyChange = "hardCurrencyChange";
		public const string HardCurrencyCost = "hardCurrencyCost";
		public const string RealCurrencyCost = "realCurrencyCost";
		public const string RealCurrency = "realCurrency";
		public const string TransactionName = "transactionName";
		public const string TransactionType = "transactionType";
		/// <summary>
		/// This is a value to place under the TransactionType key, not a key itself, which is why
		/// it is upper-case.
		/// </summary>
		public const string TransactionTypePurchase = "PURCHASE";

		public const string RealCurrencyAmount = "realCurrencyAmount";
		public const string RealCurrencyType = "realCurrencyType";
		public const string ProductsSpent = "productsSpent";
		public const string ProductsReceived = "productsReceived";

		public const string VirtualCurrencies = "virtualCurrencies";
		public const string VirtualCurrency = "virtualCurrency";
		public const string VirtualCurrencyName = "virtualCurrencyName";
		public const string VirtualCurrencyType = "virtualCurrencyType";
		/// <summary>
		/// GRIND and PREMIUM are values for the VirtualCurrencyType key, not keys of their own.
		/// </summary>
		public const string VirtualCurrencyTypeGrind = "GRIND";
		public const string VirtualCurrencyTypePremium = "PREMIUM";
		public const string VirtualCurrencyAmount = "virtualCurrencyAmount";
		public const string PrevCardID = "prevCardID";
		public const string Stamina = "stamina";
		public const string StaminaConsumed = "staminaConsumed";
		public const string ScreenLocation = "screenLocation";
		public const string AchievementID = "achievementID";
		public const string AchievementType = "achievementType";
		public const string QuestID = "questID";
		public const string PrevQuestID = "prevQuestID";
		public const string RoomID = "roomID";

		/// <summary>
		/// TotalBattle is filled from the player's total fight count. TotalPVPBattle is that total
		/// minus AI matches, as computed in the base analytics module.
		/// </summary>
		public const string TotalBattle = "totalBattle"; 
		public const string TotalPVPBattle = "totalPVPBattle"; // only PVP battle
		public const string PreviousQuestProgress = "prevQuestProgress";
		public const string QuestRerollCooldown = "questRerollCooldown";
		public const string QuestRemainingSearchTime = "questRemainingSearchTime";
		public const string QuestRemainingFastForward = "questRemainingFastForward";
		public const string QuestFastForwardResetTime = "questFastForwardResetTime";
		public const string QuestProgress = "questProgress";
		public const string QuestLevel = "questLevel";
		public const string PrevQuestLevel = "prevQuestLevel";
		public const string QuestType = "questType";
		public const string QuestActivationType = "questActivation";

		public const string LootBoxID = "lootBoxID";
		public const string LootBoxPVPRank = "lootBoxPVPRank";
		public const string LootBoxType = "lootBoxType";
		public const string LootBoxCategory = "lootBoxCategory";
		public const string LootBoxAmount = "lootBoxAmount";

		/// <summary>
		/// The rarity-split loot box keys are fixed names for four tiers. The rarity-count helpers
		/// below instead build keys from a Rarity value.
		/// </summary>
		public const string LootBoxEquipLegendary = "lootBoxEquipLegendary";
		public const string LootBoxEquipRare = "lootBoxEquipRare";
		public const string LootBoxEquipUncommon = "lootBoxEquipUncommon";
		public const string LootBoxEquipCommon = "lootBoxEquipCommon";

		public const string LootBoxCardLegendary = "lootBoxCardLegendary";
		public const string LootBoxCardRare = "lootBoxCardRare";
		public const string LootBoxCardUncommon = "lootBoxCardUncommon";
		public const string LootBoxCardCommon = "lootBoxCardCommon";

		public const string LootBoxConvertedSoftCurrency = "lootBoxConvertedSoftCurrency";
		public const string LootBoxCardsConverted = "lootBoxCardsConverted";

		/// <summary>
		/// CardCount here is the lower-case key "cardCount". It is unrelated to CardCountFormat,
		/// which produces keys such as "Card3Count".
		/// </summary>
		public const string PresetID = "presetID";
		public const string EquipmentCount = "equipmentCount";
		public const string CardCount = "cardCount";
		public const string CardAmount = "cardAmount";
		public const string CardDuplicateAmount = "cardDuplicateAmount";
		public const string IsNewCard = "isNewCard";
		public const string CardMaxCount = "cardMaxCount";
		public const string NextDialog = "nextDialog";

		public const string InventorySize = "inventorySize";
		public const string PrevInventoryFull = "prevInventoryFull";
		public const string PrevInventorySize = "prevInventorySize";
		public const string InventoryExpandSource = "inventoryExpandSource";
		public const string EquipOldStat = "equipOldStat";

		public const string MaterialCount = "materialCount";
		public const string NPCTitle = "npcTitle";
		public const string NPCLevelBeforeAction = "npcLevelBeforeAction";
		public const string NPCLevelAfterAction = "npcLevelAfterAction";
		public const string NPCXPGainedFromAction = "npcXPGainedFromAction";

		public const string UpagradedCardID = "upgradedCardID";
		public const string UpgradeCardLevel = "upgradedCardLevel";
		public const string UpgradeCardToMaxLevel = "upgradedCardToMaxLevel";
		public const string UpgradedCardRarity = "upgradedCardRarity";
		public const string UpgradedCardDuplicatesBeforeUpgrading = "upgradedCardDuplicatesBeforeUpgrading";
		public const string UpgradedCardDuplicatesAfterUpgrading = "upgradedCardDuplicatesAfterUpgrading";

		public const string NewsID = "newsID";
		public const string NewsType = "newsType";
		public const string OpenNewsLink = "openNewsLink";
		public const string DeviceID ="deviceID";
		public const string Progress = "progress";

		/// <summary>
		/// These keys are independent strings. Nothing in this class derives one from another, so
		/// each must be kept in step with the backend by hand.
		/// </summary>
		public const string PVPRatingBeforeBattle = "pvpRatingBeforeBattle";
		public const string PVPRatingIsIncreased = "pvpRatingIsIncreased";
		public const string BatteryPercentage = "batterPercentage";
		public const string TutorialSet = "tutorialSet";
		public const string TutorialCheckpoint = "tutorialCheckpoint";

		public const string ClanLeaderID = "clanLeaderID";
		public const string ClanType = "clanType";
		public const string ClanRequiredPVPRating = "clanRequiredPVPRating";
		public const string ClanCountry = "clanCountry";
		public const string ClanMemberCount = "clanMemberCount";
		public const string ClanRoleMemberCount = "clanRoleMemberCount";
		public const string ClanRoleElderCount = "clanRoleElderCount";
		public const string ClanRoleCoLeaderCount = "clanRoleCoLeaderCount";
		public const string ClanRole = "clanRole";
		public const string ClanOldRole = "clanOldRole";
		public const string ClanDonateCardRemain = "clanDonateCardRemain";
		public const string ClanDonorCardDuplicate = "clanDonorCardDuplicate";
		public const string ClanDonateCardFull = "clanDonateCardFull";
		public const string RequesterID = "requesterID";
		public const string RespondentID = "respondentID";
		public const string CardRarity = "cardRarity";

		public const string TournamentID = "tournamentID";

		public const string MVPPlayerID = "mvpPlayerID";
		public const string ClanStrength = "clanStrength";
		public const string WinCount = "winCount";
		public const string LoseCount = "loseCount";
		public const string PlayerContributedPoints = "playerContributedPoints";
		public const string ContributedPoints = "contributedPoints";

		//Common prefix/suffix
		public const string PlayerPrefix = "player";
		public const string EnemyPrefix = "enemy";

		public const string IDSuffix = "ID";
		public const string PVPRatingSuffix = "PVPRating";
		public const string ClanIDSuffix = "ClanID"; 
		public const string DamageDealtSuffix = "DamageDealt";
		public const string DamageAvoidedSuffix = "DamageAvoided";
		public const string CardsUsedCountSuffix = "CardsUsedCount";
		
		public const string StatMaxHPSuffix = "StatMaxHP";
		public const string StatAttackSuffix = "StatAttack";
		public const string StatDefenseSuffix = "StatDefense";
		public const string LevelSuffix = "Level";

		/// <summary>
		/// Each template takes one argument through the matching Get*Key helper. Part-name
		/// templates expect one of the EquipPart names, while Count templates take a rarity value.
		/// </summary>
		public const string EquipIDFormat = "Equip{0}ID";
		public const string EquipSlotFormat = "Equip{0}Slot";
		public const string EquipIsEnhanceFormat = "Equip{0}IsEnhance";
		/// <summary>
		/// The slot sits after "EquipWeapon", so passing EquipPartWeapon gives
		/// "EquipWeaponWeaponType", not "EquipWeaponType".
		/// </summary>
		public const string EquipWeaponTypeFormat = "EquipWeapon{0}Type";
		public const string EquipRarityFormat = "Equip{0}Rarity";
		public const string EquipLevelFormat = "Equip{0}Level";
		public const string EquipPerkFormat = "Equip{0}PerkID";
		public const string EquipStatFormat = "Equip{0}Stat";
		public const string EquipCountFormat = "Equip{0}Count";
		/// <summary>
		/// Card templates are filled with one-based positions by GetCardIDKey and
		/// GetCardStaminaKey.
		/// </summary>
		public const string CardIDFormat = "CardID{0}";
		public const string CardCountFormat = "Card{0}Count";
		public const string CardStaminaFormat = "Card{0}Stamina";

		public const string NpcID = "npcID";

		/// <summary>
		/// GetEquipPartName returns these names, and they are the intended arguments for the Equip
		/// part-key helpers.
		/// </summary>
		public const string EquipPartHelmet = "Helmet";
		public const string EquipPartBody = "Body";
		public const string EquipPartArm = "Arm";
		public const string EquipPartHip = "Hip";
		public const string EquipPartFoot = "Foot";
		public const string EquipPartWeapon = "Weapon";

		//Function
		public static string GetEquipPartName(EquipmentSlotType slotType)
		{
			// Slot types without a case leave this null. string.Format treats a null argument as
			// empty, so GetEquipIDKey(null) yields "EquipID".
			string partName = null;
			
			switch(slotType)
			{
			case EquipmentSlotType.Helmet:
				partName = EquipPartHelmet;
				break;
			// WaistArmor is reported under the name "Body", not "Waist".
			case EquipmentSlotType.WaistArmor:
				partName = EquipPartBody;
				break;
			case EquipmentSlotType.ArmArmor:
				partName = EquipPartArm;
				break;
			case EquipmentSlotType.HipArmor:
				partName = EquipPartHip;
				break;
			case EquipmentSlotType.FootArmor:
				partName = EquipPartFoot;
				break;
			case EquipmentSlotType.Weapon:
				partName = EquipPartWeapon;
				break;
			}

			return partName;
		}

		/// <summary>
		/// For example, "Helmet" gives "EquipHelmetID".
		/// </summary>
		public static string GetEquipIDKey(string partName)
		{
            return string.Format(EquipIDFormat, partName);
		}

        public static string GetEquipRarityKey(string partName)
        {
            return string.Format(EquipRarityFormat, partName);
        }

        public static string GetEquipIsEnhanceKey(string partName)
        {
            return string.Format(EquipIsEnhanceFormat, partName);
        }

        public static string GetEquipSlotKey(string partName)
        {
            return string.Format(EquipSlotFormat, partName);
        }

        public static string GetEquipWeaponTypeKey(string partName)
        {
            return string.Format(EquipWeaponTypeFormat, partName);
        }

        public static string GetEquipLevelKey(string partName)
        {
            return string.Format(EquipLevelFormat, partName);
        }

		public static string GetEquipStatKey(string partName)
		{
			return string.Format(EquipStatFormat, partName);
		}

        public static string GetEquipPerkKey(string partName)
        {
            return string.Format(EquipPerkFormat, partName);
        }

        /// <summary>
        /// The key uses rarity.Value, so the result depends on what that value formats to, as in
        /// "Equip{Value}Count".
        /// </summary>
        public static string GetEquipRarityCountKey(Rarity rarity)
        {
        	return string.Format(EquipCountFormat, rarity.Value);
        }

        /// <summary>
        /// cardIndex is zero-based and the key is one-based: index 0 gives "CardID1".
        /// </summary>
        public static string GetCardIDKey(int cardIndex)
        {
            return string.Format(CardIDFormat, cardIndex + 1);
        }

        /// <summary>
        /// Index 2 gives "Card3Stamina", using the same one-based shift as GetCardIDKey.
        /// </summary>
        public static string GetCardStaminaKey(int cardIndex)
        {
            return string.Format(CardStaminaFormat, cardIndex + 1);
        }

        /// <summary>
        /// Formats with rarity.Value in the same way as GetEquipRarityCountKey, giving
        /// "Card{Value}Count".
        /// </summary>
        public static string GetCardRarityCountKey(Rarity rarity)
        {
            return string.Format(CardCountFormat, rarity.Value);
        }
	}
}
