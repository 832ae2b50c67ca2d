/// <summary>
/// Holds the game's text lookup keys as public string constants, so calling code can name a
/// readable identifier instead of repeating a raw path. Most values are slash-separated paths: the
/// first segment groups keys by feature, and the later segments narrow down to one dialog or
/// element. The translation data must hold an entry under that exact string. Because the members
/// are const, the compiler copies each value into every referencing call site at build time, so a
/// changed value only reaches other assemblies after they are rebuilt. The regions only group the
/// declarations and have no effect at run time.
/// </summary>
public class LocalizationKeys
{
    #region Common
    
    /// <summary>
    /// Button captions shared across screens sit under common/buttons/, so this value reads as area
    /// common, group buttons, element ok. Lookups use the whole value, so renaming the C#
    /// identifier leaves the key intact, but changing any segment of the string detaches it from
    /// its existing translation entry.
    /// </summary>
    public const string CommonButtonsOk = "common/buttons/ok";
    public const string CommonButtonCancel = "common/buttons/cancel";
    public const string CommonButtonClaim = "common/buttons/claim";
    public const string CommonButtonSkip = "common/buttons/skip";
    /// <summary>
    /// buy-more and get-more are separate entries, so two buttons with similar wording can carry
    /// different translations. Choose the constant whose value matches the entry that should
    /// appear, not the one whose identifier reads closest.
    /// </summary>
    public const string CommonButtonBuyMore = "common/buttons/buy-more";
    public const string CommonButtonGetMore = "common/buttons/get-more";
    public const string CommonButtonsProceed = "common/buttons/proceed";
    public const string CommonButtonNext = "common/buttons/next";
    public const string CommonButtonClose = "common/buttons/close";
    public const string CommonButtonUpgrade = "common/buttons/upgrade";
    public const string CommonButtonEquip = "common/buttons/equip";
    public const string CommonButtonActivate = "common/buttons/activate";
    public const string CommonButtonDeactivate = "common/buttons/deactivate";
    public const string CommonButtonBrowse = "common/buttons/browse";
    public const string CommonButtonDonate = "common/buttons/donate";
    public const string CommonButtonSave = "common/buttons/save";
    /// <summary>
    /// Top bar headings use their own group, common/top-bar/, apart from the button captions. Each
    /// value puts title- before the screen it names, for example common/top-bar/title-clan.
    /// </summary>
    public const string CommonTopBarTitleSetting = "common/top-bar/title-setting";
    public const string CommonTopBarTitleQuest = "common/top-bar/title-quest";
    public const string CommonTopBarTitleDonation = "common/top-bar/title-donation";
    public const string CommonTopBarTitleClan = "common/top-bar/title-clan";
    public const string CommonTopBarTitleMember = "common/top-bar/title-member";
    public const string CommonTopBarTitleLeaderboard = "common/top-bar/title-leaderboard";
    public const string CommonButtonContactUs = "common/buttons/contact-us";
    public const string CommonButtonFAQ = "common/buttons/faq";
    public const string CommonButtonHelp = "common/buttons/help";
    public const string CommonButtonGo = "common/buttons/go";
    public const string CommonButtonNoThanks = "common/button/no-thanks";
    public const string CommonButtonSelect = "common/buttons/select";
    public const string CommonButtonMaxed = "common/buttons/maxed";
    public const string CommonButtonPurchased = "common/buttons/purchased";
    /// <summary>
    /// Connection and server-state dialogs come as title and message pairs that differ only in the
    /// last word of the value, such as force-update-title and force-update-message. These keys sit
    /// directly under common/ with no middle group segment, so they are one level shallower than
    /// the button keys above.
    /// </summary>
    public const string CommonForceUpdateTitle = "common/force-update-title";
    public const string CommonForceUpdateMessage = "common/force-update-message";
    public const string CommonMaintenanceTitle = "common/maintenance-title";
    public const string CommonMaintenanceMessage = "common/maintenance-mesage";
    public const string CommonNoInternetTitle = "common/no-internet-title";
    public const string CommonNoInternetMessage = "common/no-internet-message";
    public const string CommonDisconnectTitle = "common/disconnect-title";
    public const string CommonDisconnectMessage = "common/disconnect-message";
    public const string CommonForceLogoutTitle = "common/force-logout-title";
    public const string CommonForceLogoutMessage = "common/force-logout-message";

    /// <summary>
    /// common/misc/ collects single labels that several screens can reuse, such as stat names and
    /// status words, rather than text bound to one dialog.
    /// </summary>
    public const string CommonMiscLoading = "common/misc/loading";
    public const string CommonMiscLevel = "common/misc/level";
    public const string CommonMiscRewards = "common/misc/rewards";
    public const string CommonMiscAtk = "common/misc/atk";
    public const string CommonMiscDef = "common/misc/def";
    public const string CommonMiscReceived = "common/misc/received";
    public const string CommonMiscExp = "common/misc/exp";
    public const string CommonMiscFinishNow = "common/misc/finish-now";
    public const string CommonMiscRank = "common/misc/rank";
    public const string CommonMiscRarity = "common/misc/rarity";
    public const string CommonMiscType = "common/misc/type";
    public const string CommonMiscStamina = "common/misc/stamina";
    public const string CommonMiscHealth = "common/misc/health";
    public const string CommonMiscMax = "common/misc/max";
    /// <summary>
    /// This is a separate entry from CommonButtonUpgrade, whose value is common/buttons/upgrade.
    /// The two can translate differently, so the misc label and the button caption are not
    /// interchangeable.
    /// </summary>
    public const string CommonMiscUpgrade = "common/misc/upgrade";
    /// <summary>
    /// A second rewards entry exists beside common/misc/rewards, and its value names the
    /// capitalised form. Any difference in casing comes from the translation entry that is chosen;
    /// this class transforms nothing.
    /// </summary>
    public const string CommonMiscRewardsFirstLetterUpperCase = "common/misc/rewards-first-letter-upper-case";
    public const string CommonMiscError = "common/misc/error";
    public const string CommonMiscYou = "common/misc/you";
    public const string CommonMiscComplete = "common/misc/complete";
    public const string CommonMiscInProgress = "common/misc/in-progress";
    public const string CommonMiscAnyCountry = "common/misc/any-country";
    public const string CommonMiscNone = "common/misc/none";
    public const string CommonMiscAny = "common/misc/any";
    public const string CommonMiscTagNew = "common/misc/tag-new";
    /// <summary>
    /// The four rarity tiers come in two sets, a full label per tier and a -small variant per tier
    /// below, eight keys in all. Code that maps a rarity to a key has to pick from the matching
    /// set: for rare, that is common/misc/rarity-rare or common/misc/rarity-rare-small.
    /// </summary>
    public const string CommonMiscRarityCommon = "common/misc/rarity-common";
    public const string CommonMiscRarityUncommon = "common/misc/rarity-uncommon";
    public const string CommonMiscRarityRare = "common/misc/rarity-rare";
    public const string CommonMiscRarityLegendary = "common/misc/rarity-legendary";
    public const string CommonMiscRarityCommonSmall = "common/misc/rarity-common-small";
    public const string CommonMiscRarityUncommonSmall = "common/misc/rarity-uncommon-small";
    public const string CommonMiscRarityRareSmall = "common/misc/rarity-rare-small";
    public const string CommonMiscRarityLegendarySmall = "common/misc/rarity-legendary-small";
    
    /// <summary>
    /// Three weapon types each have a full key and a -small key, six in all, following the same
    /// pattern as the rarity labels above.
    /// </summary>
    public const string CommonWeaponTypeNameLongSword = "common/weapon-type-name/long-sword";
    public const string CommonWeaponTypeNameSwordAndShield = "common/weapon-type-name/sword-and-shield";
    public const string CommonWeaponTypeNameGreatWeapon = "common/weapon-type-name/great-weapon";
    public const string CommonWeaponTypeNameLongSwordSmall = "common/weapon-type-name/long-sword-small";
    public const string CommonWeaponTypeNameSwordAndShieldSmall = "common/weapon-type-name/sword-and-shield-small";
    public const string CommonWeaponTypeNameGreatWeaponSmall = "common/weapon-type-name/great-weapon-small";
    /// <summary>
    /// The identifier reads as a preset, but the value sits in the same weapon-type-name group as
    /// the weapon labels, with preset- before sword-and-shield. It is a separate entry from
    /// common/weapon-type-name/sword-and-shield, so the two translations can differ.
    /// </summary>
    public const string CommonWeaponTypePresetSwordAndShield = "common/weapon-type-name/preset-sword-and-shield";
    
    /// <summary>
    /// Card types attack, defense and support follow the same full and -small pairing, three keys
    /// of each kind.
    /// </summary>
    public const string CommonCardTypeNameAttack = "common/card-type-name/attack";
    public const string CommonCardTypeNameDefense = "common/card-type-name/defense";
    public const string CommonCardTypeNameSupport = "common/card-type-name/support";
    public const string CommonCardTypeNameAttackSmall = "common/card-type-name/attack-small";
    public const string CommonCardTypeNameDefenseSmall = "common/card-type-name/defense-small";
    public const string CommonCardTypeNameSupportSmall = "common/card-type-name/support-small";
    
    /// <summary>
    /// Six slot labels under common/equipment-slot-name/. The equipment dialog headings in the
    /// Inventory region use their own keys under inventory/equipment-dialog/title/, so a slot label
    /// and the heading for the same slot are separate entries.
    /// </summary>
    public const string CommonEquipmentSlotNameHelmet = "common/equipment-slot-name/helmet";
    public const string CommonEquipmentSlotNameChest = "common/equipment-slot-name/chest";
    public const string CommonEquipmentSlotNameArms = "common/equipment-slot-name/arms";
    public const string CommonEquipmentSlotNameHip = "common/equipment-slot-name/hip";
    public const string CommonEquipmentSlotNameFoot = "common/equipment-slot-name/foot";
    public const string CommonEquipmentSlotNameWeapon = "common/equipment-slot-name/weapon";

    /// <summary>
    /// These three keys nest one segment deeper than most common keys, under currency-not-enough/.
    /// That gives the title, the message and the extra button of one dialog a single shared prefix.
    /// </summary>
    public const string CommonDialogHelperCurrencyNotEnoughTitle = "common/dialog-helper/currency-not-enough/title";
    public const string CommonDialogHelperCurrencyNotEnoughMessage = "common/dialog-helper/currency-not-enough/message";
    public const string CommonDialogHelperCurrencyNotEnoughButtonGetMore = "common/dialog-helper/currency-not-enough/button-get-more";
    
    /// <summary>
    /// Link and unlink captions are separate entries, so each state of the account button has its
    /// own translation.
    /// </summary>
    public const string CommonSocialFacebookLinkButton = "common/social/facebook-link-button";
    public const string CommonSocialFacebookUnlinkButton = "common/social/facebook-unlink-button";
    
    /// <summary>
    /// Column headers for list views. The value spells pvp-scores in lower case even though the
    /// identifier capitalises PVP; the casing of an identifier says nothing about the key.
    /// </summary>
    public const string CommonColumnNameDonated = "common/column-name/donated";
    public const string CommonColumnNamePVPScores = "common/column-name/pvp-scores";
    public const string CommonColumnNameBattlePlayed = "common/column-name/battle-played";
    public const string CommonColumnNameTournamentScores = "common/column-name/tournament-scores";
    
    #endregion
    
    #region Title
    
    /// <summary>
    /// Keys in this region start with title/, the group name, which is unrelated to the word title
    /// used as a last segment elsewhere. title/authentication-fail-title uses the word in both
    /// places.
    /// </summary>
    public const string TitleAuthenticationFailTitle = "title/authentication-fail-title";
    public const string TitleAuthenticationFailMessage = "title/authentication-fail-message";
    
    /// <summary>
    /// Both dialog keys nest under title/dialog/. The tap-anywhere-to-continue entry is distinct
    /// from tutorial/panel/tap-to-continue in the Tutorial region.
    /// </summary>
    public const string TitleDialogTapAnywhereToContinue = "title/dialog/tap-anywhere-to-continue";
    public const string TitleDialogAlreadyHaveAccount = "title/dialog/already-have-account";
    
    #endregion
    
    #region Social

    /// <summary>
    /// The identifiers leave out the connect-button segment that the values contain, so this key
    /// resolves to social/connect-button/unlink-account-title. When matching against translation
    /// data, search by value, not by identifier.
    /// </summary>
    public const string SocialUnlinkAccountTitle = "social/connect-button/unlink-account-title";
    public const string SocialUnlinkAccountMessage = "social/connect-button/unlink-account-message";
    /// <summary>
    /// Four keys share social/not-connected-dialog/: two alternative message entries,
    /// failed-to-connect and connect, plus a title for the friends case and a connect button.
    /// </summary>
    public const string SocialNotConnectedMessageFailedToConnect = "social/not-connected-dialog/message-failed-to-connect";
    public const string SocialNotConnectedMessageConnect = "social/not-connected-dialog/message-connect";
    public const string SocialNotConnectedTitleFriends = "social/not-connected-dialog/title-friends";
    public const string SocialNotConnectedButtonConnect = "social/not-connected-dialog/button-connect";
    public const string SocialFriendsListDialogTitle = "social/friends-list-dialog/title";
    public const string SocialFriendsListItemLevel = "social/friends-list-item/level";
    public const string SocialFriendsListItemScoreTitle = "social/friends-list-item/score-title";
    
    /// <summary>
    /// Share button keys: a caption plus two failure texts, one for when sharing is not possible
    /// and one for when a Facebook login is needed first.
    /// </summary>
    public const string SocialScreenshotShareButtonShare = "social/screenshot-share-button/share";
    public const string SocialScreenshotShareButtonUnableToShare = "social/screenshot-share-button/unable-to-share";
    public const string SocialScreenshotShareButtonNeedToLoginFacebook = "social/screenshot-share-button/need-to-login-facebook";
    
    /// <summary>
    /// These two keys return to the connect-button group used by the unlink pair at the top of this
    /// region, so all four connect-button values share one prefix even though they are declared
    /// apart.
    /// </summary>
    public const string SocialConnectAccountAlreadyLinkTitle = "social/connect-button/account-already-link-title";
    public const string SocialConnectAccountAlreadyLinkMessage = "social/connect-button/account-already-link-message";
    
    #endregion
    
    #region Achievements
    
    /// <summary>
    /// The identifier stops at Dialog but the value ends in /title, so this key names the dialog
    /// heading.
    /// </summary>
    public const string AchievementsAchievementsDialog = "achievements/achievements-dialog/title";
    public const string AchievementsAchievementRewardDialogTitle = "achievements/achievement-reward-dialog/title";
    public const string AchievementsAchievementRewardDialogDescription = "achievements/achievement-reward-dialog/description";
    
    #endregion
    
    #region Matchmaking

    /// <summary>
    /// One dialog message key plus a title and message pair for the reward-limit popup. The pair
    /// shares the prefix reward-limit-reached-warning- and differs only in its final word.
    /// </summary>
    public const string MatchmakingDialogMessage = "matchmaking/dialog/message";
    public const string MatchmakingPopupRewardLimitReachedWarningTitle = "matchmaking/popup/reward-limit-reached-warning-title";
    public const string MatchmakingPopupRewardLimitReachedWarningMessage = "matchmaking/popup/reward-limit-reached-warning-message";
    
    #endregion
    
    #region IAP
    
    /// <summary>
    /// The only key under iap/. It nests under response-dialog and names the text for received
    /// gems.
    /// </summary>
    public const string IAPResponseDialogReceiveGems = "iap/response-dialog/receive-gems";

    #endregion
    
    #region AssetBundle
    
    /// <summary>
    /// Download flow keys all sit under assetbundle/dialog/, written as one word with no hyphen,
    /// while other multi-word groups such as equipment-info are hyphenated. A lookup only finds the
    /// entry if the value keeps exactly this form.
    /// </summary>
    public const string AssetBundleDialogDownloadAssetBundleTitle = "assetbundle/dialog/download-asset-bundle-title";
    public const string AssetBundleDialogDownloadAssetBundleMessage = "assetbundle/dialog/download-asset-bundle-message";
    public const string AssetBundleDialogContinueButton = "assetbundle/dialog/continue-button";
    public const string AssetBundleDialogPostponeButton = "assetbundle/dialog/postpone-button";
    /// <summary>
    /// Three estimated-time entries: a general message and two fixed texts for the ends of the
    /// range, more than an hour and less than a minute. Which of the three appears depends on the
    /// caller's own duration check; nothing here chooses between them.
    /// </summary>
    public const string AssetBundleDialogEstimatedTimeMessage = "assetbundle/dialog/estimated-time-message";
    public const string AssetBundleDialogEstimatedTimeMoreThanHour = "assetbundle/dialog/estimated-time-more-than-hour";
    public const string AssetBundleDialogEstimatedTimeLessThanMinute = "assetbundle/dialog/estimated-time-less-than-minute";
    /// <summary>
    /// One title serves two message entries, the plain message and a -fatal variant, so the same
    /// heading can appear with different body text.
    /// </summary>
    public const string AssetBundleDialogUnableToDownloadTitle = "assetbundle/dialog/unable-to-download-title";
    public const string AssetBundleDialogUnableToDownloadMessage = "assetbundle/dialog/unable-to-download-message";
    public const string AssetBundleDialogUnableToDownloadMessageFatal = "assetbundle/dialog/unable-to-download-message-fatal";
    /// <summary>
    /// A lone entry for additional downloads, kept in the same assetbundle/dialog/ group as the
    /// rest of the flow.
    /// </summary>
    public const string AssetBundleDialogDownloadAdditionalAsset = "assetbundle/dialog/download-additional-asset";
    
    #endregion
    
    #region Mainmenu
    
    /// <summary>
    /// One key per main menu button, seven in all. Each value is mainmenu/dialog/button- followed
    /// by the feature name, for example button-loot-box.
    /// </summary>
    public const string MainMenuDialogButtonQuest = "mainmenu/dialog/button-quest";
    public const string MainMenuDialogButtonInventory = "mainmenu/dialog/button-inventory";
    public const string MainMenuDialogButtonShop = "mainmenu/dialog/button-shop";
    public const string MainMenuDialogButtonLootBox = "mainmenu/dialog/button-loot-box";
    public const string MainMenuDialogButtonClan = "mainmenu/dialog/button-clan";
    public const string MainMenuDialogButtonBattle = "mainmenu/dialog/button-battle";
    public const string MainMenuDialogButtonTournament = "mainmenu/dialog/button-tournament";
    
    #endregion
    
    #region Shop
    
    /// <summary>
    /// This first Shop region covers purchase confirmations and failures. A second region with the
    /// same name further down holds panel and dialog keys, and both use the shop/ prefix, so a new
    /// shop key works the same in either region.
    /// </summary>
    public const string ShopEmotePurchaseTitle = "shop/emote/purchase-title";
    public const string ShopEmotePurchaseMessage = "shop/emote/purchase-message";
    public const string ShopEmoteFailedToPurchaseOfferEndTitle = "shop/emote/failed-to-purchase-offer-end-title";
    public const string ShopEmoteFailedToPurchaseOfferEndMessage = "shop/emote/failed-to-purchase-offer-end-message";

    /// <summary>
    /// Loot box purchase keys use shop/lootbox/, which is a separate group from the lootbox/ top
    /// segment of the Lootbox region.
    /// </summary>
    public const string ShopLootBoxPurchaseTitle = "shop/lootbox/purchase-title";
    public const string ShopLootBoxPurchaseMessage = "shop/lootbox/purchase-message";

    /// <summary>
    /// Title and message pair for a skill purchase refused on the duplicate limit. The Lootbox and
    /// Inventory regions carry their own duplicate-limit keys with different values, so each screen
    /// has a separate entry.
    /// </summary>
    public const string ShopSkillFailedToPurchaseMaximumDuplicateTitle = "shop/skill/failed-to-purchase-maximum-duplicate-title";
    public const string ShopSkillFailedToPurchaseMaximumDuplicateMessage = "shop/skill/failed-to-purchase-maximum-duplicate-message";
    
    /// <summary>
    /// These two keys sit in the skill-shop-panel and weapon-shop-panel groups that the second Shop
    /// region also uses, so shop/skill-shop-panel/ keys are split across both regions.
    /// </summary>
    public const string ShopSkillDailyOffering = "shop/skill-shop-panel/daily-offering";
    public const string ShopWeaponDailyOffering = "shop/weapon-shop-panel/daily-offering";
    
    #endregion
    
    #region Lootbox

    /// <summary>
    /// Lootbox keys begin with lootbox/ and then branch into a flat receive title and nested
    /// receive-dialog, inventory and max-card-duplicate-dialog groups.
    /// </summary>
    public const string LootBoxReceiveTitle = "lootbox/receive-title";
    public const string LootBoxReceiveDialogButtonView = "lootbox/receive-dialog/button-view";
    public const string LootBoxInventoryLootBoxDetail = "lootbox/inventory/lootbox-detail";
    public const string LootBoxInventoryEmpty = "lootbox/inventory/empty";
    public const string LootBoxMaxCardDuplicateDialogTitle = "lootbox/max-card-duplicate-dialog/title";
    public const string LootBoxMaxCardDuplicateDialogMessage = "lootbox/max-card-duplicate-dialog/message";
    /// <summary>
    /// Four separate button keys: open next, open now, open later and next. The last two
    /// identifiers put Button at the end, but their values follow the same lootbox/button- pattern
    /// as the first two.
    /// </summary>
    public const string LootBoxButtonOpenNext = "lootbox/button-open-next";
    public const string LootBoxButtonOpenNow = "lootbox/button-open-now";
    public const string LootBoxOpenLaterButton = "lootbox/button-open-later";
    public const string LootBoxNextButton = "lootbox/button-next";
    
    /// <summary>
    /// Item reward labels for a received card: its level, the duplicate limit, being ready to
    /// upgrade, and how many the player owns, each a separate entry under lootbox/item-reward/.
    /// </summary>
    public const string LootBoxItemRewardCardLevel = "lootbox/item-reward/card-level";
    public const string LootBoxItemRewardMaxCardDuplicate = "lootbox/item-reward/max-card-duplicate";
    public const string LootBoxItemRewardCardReadyUpgrade = "lootbox/item-reward/card-ready-upgrade";
    public const string LootBoxItemRewardCardYouOwn = "lootbox/item-reward/card-you-own";
    
    /// <summary>
    /// The four -chance keys near the end follow the tiers common, uncommon, rare and legendary,
    /// matching the four rarity labels in the Common region, so there is one odds entry per tier.
    /// The reward- keys split card, equipment and random rewards.
    /// </summary>
    public const string LootBoxInfoDialogTitle = "lootbox/info-dialog/title";
    public const string LootBoxInfoDialogRandomCardChance = "lootbox/info-dialog/random-card-chance";
    public const string LootBoxInfoDialogRandomEquipmentChance = "lootbox/info-dialog/random-equipment-chance";
    public const string LootBoxInfoDialogItemRankChance = "lootbox/info-dialog/item-rank-chance";
    public const string LootBoxInfoDialogRewardCard = "lootbox/info-dialog/reward-card";
    public const string LootBoxInfoDialogRewardEquipment = "lootbox/info-dialog/reward-equipment";
    public const string LootBoxInfoDialogRewardRandom = "lootbox/info-dialog/reward-random";
    public const string LootBoxInfoDialogCommonChance = "lootbox/info-dialog/common-chance";
    public const string LootBoxInfoDialogUncommonChance = "lootbox/info-dialog/uncommon-chance";
    public const string LootBoxInfoDialogRareChance = "lootbox/info-dialog/rare-chance";
    public const string LootBoxInfoDialogLegendaryChance = "lootbox/info-dialog/legendary-chance";
    #endregion

    #region Player
    
    /// <summary>
    /// The region is named Player, but every value here starts with preset/, a top segment that no
    /// other region uses. The two title and description pairs cover a failed save and an invalid
    /// preset.
    /// </summary>
    public const string PresetSaveFailedTitle = "preset/save-failed/title";
    public const string PresetSaveFailedDescription = "preset/save-failed/description";
    public const string PresetInvalidTitle = "preset/invalid/title";
    public const string PresetInvalidDescription = "preset/invalid/description";

    #endregion

    #region Inventory

    /// <summary>
    /// The slot upgrade flow has three title and message pairs: the offer, the success and the
    /// maximum reached. The buy-slots group at the end of this region is separate, with its own
    /// success pair, and ends in description rather than message.
    /// </summary>
    public const string InventoryUpgradeSlotTitle = "inventory/upgrade-slot/title";
    public const string InventoryUpgradeSlotMessage = "inventory/upgrade-slot/message";
    public const string InventoryUpgradeSlotSuccessTitle = "inventory/upgrade-slot-success/title";
    public const string InventoryUpgradeSlotSuccessMessage = "inventory/upgrade-slot-success/message";
    public const string InventoryMaxUpgradeSlotTitle = "inventory/max-upgrade-slot/title";
    public const string InventoryMaxUpgradeSlotMessage = "inventory/max-upgrade-slot/message";
    public const string InventoryPerksSummaryTitle = "inventory/perks-summary/title";
    /// <summary>
    /// Deck heading keys include a plain title and a title-avg variant, both under inventory/deck/,
    /// alongside the edit-deck button text.
    /// </summary>
    public const string InventoryDeckTitle = "inventory/deck/title";
    public const string InventoryDeckTitleAvg = "inventory/deck/title-avg";
    public const string InventoryDeckEditDeck = "inventory/deck/edit-deck";
    /// <summary>
    /// The preset info panel has two keys, a label for the preset's card deck and a label for the
    /// preset itself.
    /// </summary>
    public const string InventoryPresetInfoPanelPresetCardDeck = "inventory/preset-info-panel/preset-card-deck";
    public const string InventoryPresetInfoPanelPreset = "inventory/preset-info-panel/preset";
    public const string InventoryCardMaxDuplicate = "inventory/card/max-duplicate";
    public const string InventoryCardEquipDialogInstructions = "inventory/card-equip-dialog/instructions";
    public const string InventoryCardUpgradeDialogTitle = "inventory/card-upgrade-dialog/title";
    public const string InventoryCardUpgradeDialogUpgradePrice = "inventory/card-upgrade-dialog/upgrade-price";
    /// <summary>
    /// Five section labels for the card list: my deck, normal, incompatible, undiscovered and
    /// locked. Every value except my-deck starts with cards- after the dialog segment.
    /// </summary>
    public const string InventoryCardsDialogMyDeck = "inventory/cards-dialog/my-deck";
    public const string InventoryCardsDialogCardsNormal = "inventory/cards-dialog/cards-normal";
    public const string InventoryCardsDialogIncompatible = "inventory/cards-dialog/cards-incompatible";
    public const string InventoryCardsDialogUndiscovered = "inventory/cards-dialog/cards-undiscovered";
    public const string InventoryCardsDialogCardsLocked = "inventory/cards-dialog/cards-locked";
    /// <summary>
    /// The identifier names only the dialog, but the value points at its next-level entry.
    /// ShopCardPopupNextLevel in the Shop region is a different key for similar wording.
    /// </summary>
    public const string InventoryCardUpgradeDialog = "inventory/card-upgrade-dialog/next-level";
    public const string InventoryCardEmptySlot = "inventory/card/empty-slot";
    public const string InventoryCardLv = "inventory/card/lv";
    public const string InventoryEquipmentDialogSelectYourWeapon = "inventory/equipment-dialog/select-your-weapon";
    public const string InventoryEquipmentDialogEquipped = "inventory/equipment-dialog/equipped";
    /// <summary>
    /// Six heading keys: helmet, waist-armor, arm-armor, hip-armor, foot-armor and weapon. They do
    /// not reuse the slot names under common/equipment-slot-name/, so changing one set leaves the
    /// other untouched.
    /// </summary>
    public const string InventoryEquipmentDialogTitleHelmet = "inventory/equipment-dialog/title/helmet";
    public const string InventoryEquipmentDialogTitleWaistArmor = "inventory/equipment-dialog/title/waist-armor";
    public const string InventoryEquipmentDialogTitleArmArmor = "inventory/equipment-dialog/title/arm-armor";
    public const string InventoryEquipmentDialogTitleHipArmor = "inventory/equipment-dialog/title/hip-armor";
    public const string InventoryEquipmentDialogTitleFootArmor = "inventory/equipment-dialog/title/foot-armor";
    public const string InventoryEquipmentDialogTitleWeapon = "inventory/equipment-dialog/title/weapon";
    /// <summary>
    /// Emote dialog keys give the title, the description, and one label each for the active and
    /// inactive states.
    /// </summary>
    public const string InventoryEmoteDialogTitle = "inventory/emote-dialog/title";
    public const string InventoryEmoteDialogDescription = "inventory/emote-dialog/emote-description";
    public const string InventoryEmoteDialogEmoteActive = "inventory/emote-dialog/emote-active";
    public const string InventoryEmoteDialogEmoteInactive = "inventory/emote-dialog/emote-inactive";
    /// <summary>
    /// Sort button keys nest under inventory/common/button-sort/, one level deeper than other
    /// inventory/common keys. Three sort orders are defined: rarity, level and enhanced.
    /// </summary>
    public const string InventoryCommonButtonSortByRarity = "inventory/common/button-sort/by-rarity";
    public const string InventoryCommonButtonSortByLevel = "inventory/common/button-sort/by-level";
    public const string InventoryCommonButtonSortByEnhanced = "inventory/common/button-sort/by-enhanced";
    public const string InventoryCommonUpToValue = "inventory/common/up-to-value";
    /// <summary>
    /// The buy-slots group mirrors the upgrade-slot pairs above, but with description as the last
    /// segment, so the two flows keep separate translations.
    /// </summary>
    public const string InventoryBuySlotsTitle = "inventory/buy-slots/title";
    public const string InventoryBuySlotsDescription = "inventory/buy-slots/description";
    public const string InventoryBuySlotsSuccessTitle = "inventory/buy-slots-success/title";
    public const string InventoryBuySlotsSuccessDescription = "inventory/buy-slots-success/description";

    #endregion
    
    #region Profile
    
    /// <summary>
    /// The region is named Profile, but the values start with player/, and every stat label puts
    /// stats- before its name, for example player/profile-dialog/stats-games-won.
    /// </summary>
    public const string PlayerProfileDialogDeckTitle = "player/profile-dialog/deck-title";
    public const string PlayerProfileDialogStatsTitle = "player/profile-dialog/stats-title";
    public const string PlayerProfileDialogStatsGamesWon = "player/profile-dialog/stats-games-won";
    public const string PlayerProfileDialogStatsFlawless = "player/profile-dialog/stats-flawless";
    public const string PlayerProfileDialogStatsCloseCall = "player/profile-dialog/stats-close-call";
    public const string PlayerProfileDialogStatsPvpRatingHigh = "player/profile-dialog/stats-pvp-rating-high";
    public const string PlayerProfileDialogStatsCardsFound = "player/profile-dialog/stats-cards-found";
    public const string PlayerProfileDialogStatsEquipmentFound = "player/profile-dialog/stats-equipment-found";
    public const string PlayerProfileDialogStatsTotalDonations = "player/profile-dialog/stats-total-donations";
    public const string PlayerProfileDialogStatsDamageDoneHigh = "player/profile-dialog/stats-damage-done-high";
    public const string PlayerProfileDialogStatsDamageAvoidedHigh = "player/profile-dialog/stats-damage-avoided-high";
    /// <summary>
    /// Three fight-count labels, one per weapon type, matching the three weapon types in the Common
    /// region. They are separate entries from those weapon type names.
    /// </summary>
    public const string PlayerProfileDialogStatsSwordShieldFights = "player/profile-dialog/stats-sword-shield-fights";
    public const string PlayerProfileDialogStatsLongSwordFights = "player/profile-dialog/stats-long-sword-fights";
    public const string PlayerProfileDialogStatsGreatWeaponFights = "player/profile-dialog/stats-great-weapon-fights";
    public const string PlayerProfileDialogStatsAverageStamina = "player/profile-dialog/stats-average-stamina";
    
    #endregion

    #region Equipment Info

    /// <summary>
    /// Selling can be refused under one shared title with two alternative messages, one for a
    /// locked item and one for an equipped item. The confirmation uses its own title and message
    /// pair.
    /// </summary>
    public const string EquipmentInfoButtonSell = "equipment-info/button-sell";
    public const string EquipmentInfoButtonEnhance = "equipment-info/button-enhance";
    public const string EquipmentInfoButtonEquip = "equipment-info/button-equip";
    public const string EquipmentInfoSellNotAllowedTitle = "equipment-info/sell-not-allowed/title";
    public const string EquipmentInfoSellNotAllowedMessageLocked = "equipment-info/sell-not-allowed/message-locked";
    public const string EquipmentInfoSellNotAllowedMessageEquipped = "equipment-info/sell-not-allowed/message-equipped";
    public const string EquipmentInfoSellConfirmTitle = "equipment-info/sell-confirm/title";
    public const string EquipmentInfoSellConfirmMessage = "equipment-info/sell-confirm/message";
    public const string EquipmentInfoStoryTitle = "equipment-info/story/title";
    /// <summary>
    /// A single entry for the displayed stats range, kept at the top level of equipment-info/
    /// rather than in a subgroup.
    /// </summary>
    public const string EquipmentInfoStatsRange = "equipment-info/stats-range";

    #endregion

    #region Equipment Enhance

    /// <summary>
    /// Enhance screen keys under equipment-enhance/: a normal and a success title, the enhance
    /// button, and a separate label for an empty selection list.
    /// </summary>
    public const string EquipmentEnhanceNormalTitle = "equipment-enhance/normal/title";
    public const string EquipmentEnhanceSuccessTitle = "equipment-enhance/success/title";
    public const string EquipmentEnhanceButtonEnhance = "equipment-enhance/button/enhance";
    /// <summary>
    /// The surplus-unselected pair is a title and message entry in its own subgroup, apart from the
    /// screen titles above.
    /// </summary>
    public const string EquipmentEnhanceSurplusUnselectedTitle = "equipment-enhance/surplus-unselected/title";
    public const string EquipmentEnhanceSurplusUnselectedMessage = "equipment-enhance/surplus-unselected/message";
    public const string EquipmentEnhanceEmptyList = "equipment-enhance/empty-list";

    #endregion

    #region Quest

    /// <summary>
    /// Keys under quest/ nest a second group named after the element or dialog, so several values
    /// repeat the word quest, for example quest/quest-element/finish-now. That is a distinct entry
    /// from common/misc/finish-now.
    /// </summary>
    public const string QuestElementSearchingTitle = "quest/quest-element/searching-title";
    public const string QuestElementFinishNow = "quest/quest-element/finish-now";
    /// <summary>
    /// The reroll confirmation has one title and two alternative messages, possible and impossible.
    /// The error pair below belongs to the reroll button rather than the dialog and ends in
    /// description.
    /// </summary>
    public const string QuestRerollConfirmationDialogTitle = "quest/quest-reroll-dialog/confirmation-title";
    public const string QuestRerollConfirmationDialogPossibleMessage = "quest/quest-reroll-dialog/confirmation-possible-message";
    public const string QuestRerollConfirmationDialogImpossibleMessage = "quest/quest-reroll-dialog/confirmation-impossible-message";
    
    public const string QuestRerollButtonErrorTitle = "quest/quest-reroll-button/error-title";
    public const string QuestRerollButtonErrorDescription = "quest/quest-reroll-button/error-description";
    
    /// <summary>
    /// Fast-forward dialog keys are a title and three messages: limit, detail and reached-limit,
    /// all under quest/quest-fast-forward-dialog/.
    /// </summary>
    public const string QuestFastForwardDialogTitle = "quest/quest-fast-forward-dialog/title";
    public const string QuestFastForwardDialogLimitMessage = "quest/quest-fast-forward-dialog/limit-message";
    public const string QuestFastForwardDialogDetailMessage = "quest/quest-fast-forward-dialog/detail-message";
    public const string QuestFastForwardDialogReachedLimitMessage = "quest/quest-fast-forward-dialog/reached-limit-message";
    
    /// <summary>
    /// A single heading for the dialog showing quest progress after a battle.
    /// </summary>
    public const string QuestProgressionAfterBattleDialogTitle = "quest/quest-progression-after-battle-dialog/title";
    
    public const string QuestQuestMainButtonPopupTitle = "FastForwardQuest";
    public const string QuestQuestMainButtonPopupDescription = "Something went wront while trying to fast forward quest";
    
    /// <summary>
    /// Title and message pair for reaching the maximum quest level.
    /// </summary>
    public const string QuestReachedMaxLevelDialogTitle = "quest/quest-reached-max-level-dialog/title";
    public const string QuestReachedMaxLevelDialogMessage = "quest/quest-reached-max-level-dialog/message";
    
    /// <summary>
    /// The max-level and level-up titles nest one segment deeper than the got-exp and hp-gain
    /// entries, each ending in /title.
    /// </summary>
    public const string QuestClaimXpRewardDialogGotExp = "quest/claim-xp-reward-dialog/got-exp";
    public const string QuestClaimXpRewardDialogHpGain = "quest/claim-xp-reward-dialog/hp-gain";
    public const string QuestClaimXpRewardDialogMaxLevelTitle = "quest/claim-xp-reward-dialog/max-level/title";
    public const string QuestClaimXpRewardDialogLevelUpTitle = "quest/claim-xp-reward-dialog/level-up/title";
    
    /// <summary>
    /// The quest dialog heading lives in its own quest-dialog group, separate from the top bar's
    /// common/top-bar/title-quest.
    /// </summary>
    public const string QuestQuestDialogTitle = "quest/quest-dialog/title";
    
    #endregion

    #region Shop

    /// <summary>
    /// Insufficient-funds pair for the shop dialog. It is separate from the currency-not-enough
    /// dialog keys in the Common region, so the two texts can differ.
    /// </summary>
    public const string ShopShopDialogInsufficientTitle = "shop/shop-dialog/insufficient-title";
    public const string ShopShopDialogInsufficientDescription = "shop/shop-dialog/insufficient-description";
    
    /// <summary>
    /// Two title and description pairs under shop/common/, one for changing tab and one for going
    /// back.
    /// </summary>
    public const string ShopCommonChangeTabTitle = "shop/common/change-tab/title";
    public const string ShopCommonChangeTabDescription = "shop/common/change-tab/description";
    public const string ShopCommonBackTitle = "shop/common/back/title";
    public const string ShopCommonBackDescription = "shop/common/back/description";
    
    /// <summary>
    /// The card popup's next-level entry, distinct from the inventory card upgrade dialog's
    /// next-level key.
    /// </summary>
    public const string ShopCardPopupNextLevel = "shop/card-popup/next-level";
    
    /// <summary>
    /// Character panel keys: field labels for name, gender, hair style, eye color, hair color and
    /// skin color, then title and description pairs for confirming creation, confirming a change, a
    /// generic error and the naming rules.
    /// </summary>
    public const string ShopCharacterShopPanelTitle = "shop/character-shop-panel/title";
    public const string ShopCharacterShopPanelName = "shop/character-shop-panel/name";
    public const string ShopCharacterShopPanelGender = "shop/character-shop-panel/gender";
    public const string ShopCharacterShopPanelHairStyle = "shop/character-shop-panel/hair-style";
    public const string ShopCharacterShopPanelEyeColor = "shop/character-shop-panel/eye-color";
    public const string ShopCharacterShopPanelHairColor = "shop/character-shop-panel/hair-color";
    public const string ShopCharacterShopPanelSkinColor = "shop/character-shop-panel/skin-color";
    public const string ShopCharacterShopPanelConfirmCreateTitle = "shop/character-shop-panel/confirm-create/title";
    public const string ShopCharacterShopPanelConfirmCreateDescription = "shop/character-shop-panel/confirm-create/description";
    public const string ShopCharacterShopPanelConfirmChangeTitle = "shop/character-shop-panel/confirm-change/title";
    public const string ShopCharacterShopPanelConfirmChangeDescription = "shop/character-shop-panel/confirm-change/description";
    public const string ShopCharacterShopPanelErrorTitle = "shop/character-shop-panel/error/title";
    public const string ShopCharacterShopPanelErrorDescription = "shop/character-shop-panel/error/description";
    public const string ShopCharacterShopPanelNamingRulesTitle = "shop/character-shop-panel/naming-rules/title";
    public const string ShopCharacterShopPanelNamingRulesDescription = "shop/character-shop-panel/naming-rules/description";
    /// <summary>
    /// The invalid-name pair stays in the shop/character-shop-panel/ group but ends in title and
    /// message rather than description.
    /// </summary>
    public const string ShopCharacterInvalidNametitle = "shop/character-shop-panel/invalid-name/title";
    public const string ShopCharacterInvalidNameMessage = "shop/character-shop-panel/invalid-name/message";

    /// <summary>
    /// These values use emotes-shop-panel, plural, while the purchase keys in the first Shop region
    /// use shop/emote/. The two are distinct prefixes.
    /// </summary>
    public const string ShopEmoteShopPanelTitle = "shop/emotes-shop-panel/title";
    public const string ShopEmoteResetItem = "shop/emotes-shop-panel/reset-item";
    
    /// <summary>
    /// Promotion keys split across three groups: the panel title, the reward popup title, and the
    /// purchased state of a promotion item.
    /// </summary>
    public const string ShopPromotionPanelTitle = "shop/promotion-shop-panel/title";
    public const string ShopPromotionRewardPopupTitle = "shop/promotion-reward-popup/title";
    public const string ShopPromotionItemPurchased = "shop/promotion-item/purchased";
    
    /// <summary>
    /// Bank panel keys cover the buy-gold confirmation, the received-gold text, two section headers
    /// for hard and soft currency, and a purchase error pair. The header keys nest one segment
    /// deeper and end in /title.
    /// </summary>
    public const string ShopBankPanelTitle = "shop/bank-shop-panel/title";
    public const string ShopBankPanelBuyGoldTitle = "shop/bank-shop-panel/buy-gold-title";
    public const string ShopBankPanelBuyGoldMessage = "shop/bank-shop-panel/buy-gold-message";
    public const string ShopBankPanelReceiveGold = "shop/bank-shop-panel/receive-gold";
    public const string ShopBankPanelHardCurrencyHeaderRowTitle = "shop/bank-shop-panel/hard-currency-header-row/title";
    public const string ShopBankPanelSoftCurrencyHeaderRowTitle = "shop/bank-shop-panel/soft-currency-header-row/title";
    public const string ShopBankPurchaseErrorTitle = "shop/bank-shop-panel/purchase-error-title";
    public const string ShopBankPurchaseErrorMessage = "shop/bank-shop-panel/purchase-error-message";
    
    /// <summary>
    /// Skill shop panel keys: a title, a confirm pair nested under confirm/, unlock and receive
    /// labels, and two timer entries, the countdown and its reset.
    /// </summary>
    public const string ShopSkillShopPanelTitle = "shop/skill-shop-panel/title";
    public const string ShopSkillShopPanelConfirmTitle = "shop/skill-shop-panel/confirm/title";
    public const string ShopSkillShopPanelConfirmDescription = "shop/skill-shop-panel/confirm/description";
    public const string ShopSkillShopPanelUnlock = "shop/skill-shop-panel/unlock";
    public const string ShopSkillShopPanelReceive = "shop/skill-shop-panel/receive";
    public const string ShopSkillShopPanelTimer = "shop/skill-shop-panel/timer";
    public const string ShopSkillShopPanelTimerReset = "shop/skill-shop-panel/timer-reset";
    /// <summary>
    /// Card item keys under shop/skill-shop-card-item/ label the description, the amount, the
    /// sold-out state and the duplicate limit of one offered card.
    /// </summary>
    public const string ShopSkillShopCardItemDescription = "shop/skill-shop-card-item/description";
    public const string ShopSkillShopCardItemAmount = "shop/skill-shop-card-item/amount";
    public const string ShopSkillShopCardItemSoldOut = "shop/skill-shop-card-item/sold-out";
    public const string ShopSkillShopCardItemMaxDublicates = "shop/skill-shop-card-item/max-dublicates";
    
    /// <summary>
    /// The weapon shop panel repeats the skill panel's pattern with a title, a nested confirm pair
    /// and a timer, but has no unlock, receive or reset entries.
    /// </summary>
    public const string ShopWeaponShopPanelTitle = "shop/weapon-shop-panel/title";
    public const string ShopWeaponShopPanelConfirmTitle = "shop/weapon-shop-panel/confirm/title";
    public const string ShopWeaponShopPanelConfirmDescription = "shop/weapon-shop-panel/confirm/description";
    public const string ShopWeaponShopPanelTimer = "shop/weapon-shop-panel/timer";
    
    /// <summary>
    /// A single popup title for received equipment, separate from the lootbox receive keys.
    /// </summary>
    public const string ShopReceivedEquipmentPopupTitle = "shop/received-equipment-popup/title";

    #endregion
    
    #region Settings

    /// <summary>
    /// Values in this region start with settings/, plural, while the dialog keys in the Dialog
    /// Messages region start with setting/, singular. They are separate prefixes and must be
    /// written exactly as declared.
    /// </summary>
    public const string SettingsDialogTitle = "settings/dialog/title";
    public const string SettingsDialogVolumeMusic = "settings/dialog/volume-music";
    public const string SettingsDialogVolumeSound = "settings/dialog/volume-sound";
    public const string SettingsDialogLocalizationLanguage = "settings/dialog/localization-language";
    public const string SettingsDialogGraphicsQuality = "settings/dialog/graphics-quality";
    public const string SettingsDialogCountry = "settings/dialog/country";
    public const string SettingsDialogBackground = "settings/dialog/background";
    /// <summary>
    /// Eight button captions nest one segment deeper under settings/dialog/button/. The help entry
    /// is distinct from common/buttons/help.
    /// </summary>
    public const string SettingsDialogButtonCutscene = "settings/dialog/button/cutscene";
    public const string SettingsDialogButtonFacebookLogin = "settings/dialog/button/facebook-login";
    public const string SettingsDialogButtonFacebookLogout = "settings/dialog/button/facebook-logout";
    public const string SettingsDialogButtonTerms = "settings/dialog/button/terms";
    public const string SettingsDialogButtonCredits = "settings/dialog/button/credits";
    public const string SettingsDialogButtonHelp = "settings/dialog/button/help";
    public const string SettingsDialogButtonPrivacy = "settings/dialog/button/privacy";
    /// <summary>
    /// The quality pair nests under settings/dialog/quality/, apart from the single
    /// graphics-quality label above.
    /// </summary>
    public const string SettingsQualitySettingsTitle = "settings/dialog/quality/title";
    public const string SettingsQualitySettingsText = "settings/dialog/quality/text";
    
    #endregion
    
    #region Replay

    /// <summary>
    /// Replay result keys follow the battle result keys in the Battle region, with win, lose and
    /// draw text plus button text, but under replay/, so the two screens keep separate
    /// translations. The no-clan text has no counterpart in the Battle region.
    /// </summary>
    public const string ReplayBattleRoundMessage = "replay/battle/round-message";
    public const string ReplayResultButtonText = "replay/result/button-text";
    public const string ReplayResultNoClanText = "replay/result/no-clan-text";
    public const string ReplayResultWinText = "replay/result/win-text";
    public const string ReplayResultLoseText = "replay/result/lose-text";
    public const string ReplayResultDrawText = "replay/result/draw-text";
    /// <summary>
    /// Match history keys: two button captions nested under button/, and an entry for when there
    /// are no replays.
    /// </summary>
    public const string ReplayMatchHistoryDialogButtonWatch = "replay/match-history-dialog/button/watch";
    public const string ReplayMatchHistoryDialogButtonDecks = "replay/match-history-dialog/button/decks";
    public const string ReplayMatchHistoryDialogNoReplays = "replay/match-history-dialog/no-replays";

    #endregion
    
    #region PVP Rank
    
    /// <summary>
    /// The info panel keys start with rank/, while the dialog title below starts with
    /// pvp-rank-info/. The Rank Progress region also uses both prefixes.
    /// </summary>
    public const string RankInfoPanelRequiredRank = "rank/info-panel/required-rank";
    public const string RankInfoPanelUnlockedCard = "rank/info-panel/unlocked-card";
    public const string RankInfoPanelEquipmentsCanBeFound = "rank/info-panel/equipments-can-be-found";
    public const string RankInfoPanelLootBoxCanBeFound = "rank/info-panel/loot-box-can-be-found";
    public const string RankInfoDialogTitle = "pvp-rank-info/dialog/title";
    
    #endregion
    
    #region Battle

    /// <summary>
    /// Battle result labels each put label- before the stat, for example label-pvp-rating-gain. The
    /// win, draw and lose texts further down drop that prefix.
    /// </summary>
    public const string BattleResultButtonText = "battle/result/button-text";
    public const string BattleResultLabelWins = "battle/result/label-wins";
    public const string BattleResultLabelLoses = "battle/result/label-loses";
    public const string BattleResultLabelDraws = "battle/result/label-draws";
    public const string BattleResultLabelPvpRatingGain = "battle/result/label-pvp-rating-gain";
    public const string BattleResultLabelTotalDamageMade = "battle/result/label-total-damage-made";
    public const string BattleResultLabelTotalDamageAvoided = "battle/result/label-total-damage-avoided";
    public const string BattleResultLabelReward = "battle/result/label-reward";
    /// <summary>
    /// This error title sits in the battle/matchmaking/ group, separate from the matchmaking/ keys
    /// in the Matchmaking region.
    /// </summary>
    public const string BattleMatchmakingErrorTitle = "battle/matchmaking/error-title";
    public const string BattleResultWinText = "battle/result/win-text";
    public const string BattleResultDrawText = "battle/result/draw-text";
    public const string BattleResultLoseText = "battle/result/lose-text";
    /// <summary>
    /// Round result titles for draw, lost and won, plus single labels for a flawless round and a
    /// close call.
    /// </summary>
    public const string BattleRoundResultDrawTitle = "battle/round-result/draw-title";
    public const string BattleRoundResultLostTitle = "battle/round-result/lost-title";
    public const string BattleRoundResultWonTitle = "battle/round-result/won-title";
    public const string BattleRoundResultFlawless = "battle/round-result/flawless";
    public const string BattleRoundResultCloseCall = "battle/round-result/close-call";
    /// <summary>
    /// The tutorial round win has its own title and description pair, separate from the ordinary
    /// won-title.
    /// </summary>
    public const string BattleRoundResultTutorialWonTitle = "battle/round-result/tutorial-won-title";
    public const string BattleRoundResultTutorialWonDescription = "battle/round-result/tutorial-won-description";
    
    #endregion
    
    #region Tutorial
    
    /// <summary>
    /// The first-battle tutorial has seven title and message pairs, one per topic: health bar,
    /// deck, flurry, stamina, block, parry and free. In each pair the values differ only in their
    /// -title or -message ending, for example hpbar-title and hpbar-message.
    /// </summary>
    public const string TutorialFirstBattleHPTitle = "tutorial/first-battle/hpbar-title";
    public const string TutorialFirstBattleHPMessage = "tutorial/first-battle/hpbar-message";
    
    public const string TutorialFirstBattleDeckTitle = "tutorial/first-battle/deck-title";
    public const string TutorialFirstBattleDeckMessage = "tutorial/first-battle/deck-message";
    
    public const string TutorialFirstBattleFlurryTitle = "tutorial/first-battle/flurry-title";
    public const string TutorialFirstBattleFlurryMessage = "tutorial/first-battle/flurry-message";
    
    public const string TutorialFirstBattleStaminaTitle = "tutorial/first-battle/stamina-title";
    public const string TutorialFirstBattleStaminaMessage = "tutorial/first-battle/stamina-message";
    
    public const string TutorialFirstBattleBlockTitle = "tutorial/first-battle/block-title";
    public const string TutorialFirstBattleBlockMessage = "tutorial/first-battle/block-message";

    public const string TutorialFirstBattleParryTitle = "tutorial/first-battle/parry-title";
    public const string TutorialFirstBattleParryMessage = "tutorial/first-battle/parry-message";

    public const string TutorialFirstBattleFreeTitle = "tutorial/first-battle/free-title";
    public const string TutorialFirstBattleFreeMessage = "tutorial/first-battle/free-message";
    
    /// <summary>
    /// A generic tap prompt for tutorial panels, kept outside the first-battle group.
    /// </summary>
    public const string TutorialPanelTapMessage = "tutorial/panel/tap-to-continue";
    
    #endregion

    #region Leaderboard

    /// <summary>
    /// Every leaderboard key shares leaderboard/content-type/ and a short last segment. The focus-
    /// keys come as pairs (local and global, round and whole, current and previous), and the data-
    /// keys split player from clan.
    /// </summary>
    public const string LeaderboardContentTournament = "leaderboard/content-type/tournament";
    public const string LeaderboardContentPVP = "leaderboard/content-type/pvp";
    public const string LeaderboardContentDataPlayer = "leaderboard/content-type/data-player";
    public const string LeaderboardContentDataClan = "leaderboard/content-type/data-clan";
    public const string LeaderboardContentFocusLocal = "leaderboard/content-type/focus-local";
    public const string LeaderboardContentFocusGlobal = "leaderboard/content-type/focus-global";
    public const string LeaderboardContentFocusRound = "leaderboard/content-type/focus-round";
    public const string LeaderboardContentFocusWhole = "leaderboard/content-type/focus-whole";
    public const string LeaderboardContentFocusCurrent = "leaderboard/content-type/focus-current";
    public const string LeaderboardContentFocusPrevious = "leaderboard/content-type/focus-previous";
    /// <summary>
    /// Three clan entries close the group: strength, scores and member.
    /// </summary>
    public const string LeaderboardContentClanStrength = "leaderboard/content-type/clan-strength";
    public const string LeaderboardContentClanScores = "leaderboard/content-type/clan-scores";
    public const string LeaderboardContentClanMemeber = "leaderboard/content-type/clan-member";

    #endregion
    
    #region Rank Progress

    /// <summary>
    /// Rank change titles come in two variants, increased and decreased, under
    /// rank/progress-dialog/. The more-info button belongs to the pvp-rank-info/popup/button/ group
    /// instead.
    /// </summary>
    public const string RankProgressDialogTitleIncreased = "rank/progress-dialog/title-increased";
    public const string RankProgressDialogTitleDecreased = "rank/progress-dialog/title-decreased";
    public const string RankInfoPopupButtonMoreInfo = "pvp-rank-info/popup/button/more-info";
    
    #endregion
    
    #region NPC
    
    /// <summary>
    /// NPC level-up dialog keys: two titles, one for a level up and one for an XP gain, each with a
    /// matching message, plus a level label and a max-level label.
    /// </summary>
    public const string NpcLevelUpDialogTitleLevelUp = "npc/level-up-dialog/title-level-up";
    public const string NpcLevelUpDialogTitleXpGain = "npc/level-up-dialog/title-xp-gain";
    public const string NpcLevelUpDialogLevel = "npc/level-up-dialog/level";
    public const string NpcLevelUpDialogXpGainMessage = "npc/level-up-dialog/xp-gain-message";
    public const string NpcLevelUpDialogLevelUpMessage = "npc/level-up-dialog/level-up-message";
    public const string NpcLevelUpDialogLevelMax = "npc/level-up-dialog/level-max";
    
    /// <summary>
    /// Four characters each have a name and title pair: blacksmith, weapon-master, commander and
    /// tournament. Each value is npc/ plus the character plus /name or /title.
    /// </summary>
    public const string NpcBlacksmithName = "npc/blacksmith/name";
    public const string NpcBlacksmithTitle = "npc/blacksmith/title";
    public const string NpcWeaponMasterName = "npc/weapon-master/name";
    public const string NpcWeaponMasterTitle = "npc/weapon-master/title";
    public const string NpcCommanderName = "npc/commander/name";
    public const string NpcCommanderTitle = "npc/commander/title";
    public const string NpcTournamentName = "npc/tournament/name";
    public const string NpcTournamentTitle = "npc/tournament/title";
    /// <summary>
    /// Panel level label, separate from the level-up dialog's level entry.
    /// </summary>
    public const string NpcPanelLevel = "npc/panel/level";
    
    #endregion
    
    #region Clans

    /// <summary>
    /// Clan type and role labels: three types (closed, open and request) and four roles from leader
    /// down to member, each a separate key under clans/common/.
    /// </summary>
    public const string ClansCommonTypeClosed = "clans/common/type/closed";
    public const string ClansCommonTypeOpen = "clans/common/type/open";
    public const string ClansCommonTypeRequest = "clans/common/type/request";
    public const string ClansCommonRoleLeader = "clans/common/role/leader";
    public const string ClansCommonRoleCoLeader = "clans/common/role/co-leader";
    public const string ClansCommonRoleElder = "clans/common/role/elder";
    public const string ClansCommonRoleMember = "clans/common/role/member";
    public const string ClansCommonDonationReceived = "clans/common/donation-received";
    public const string ClansCommonItemScoreTitle = "clans/common/item/score-title";
    public const string ClansCommonOnlineStatusTitle = "clans/common/online-status-title";
    public const string ClansCommonJoinButton = "clans/common/join-button";
    public const string ClansCommonJoinRequestButton = "clans/common/join-request-button";
    /// <summary>
    /// Join flow keys come as two pairs, a join message title and message and a join request title
    /// and message, next to the two matching buttons above.
    /// </summary>
    public const string ClansCommonJoinMessageTitle = "clans/common/join-message-title";
    public const string ClansCommonJoinMessage = "clans/common/join-message";
    public const string ClansCommonJoinRequestTitle = "clans/common/join-request-title";
    public const string ClansCommonJoinRequestMessage = "clans/common/join-request-message";
    /// <summary>
    /// Error keys here add an error/ segment. The level requirement error nests one level further,
    /// with its own title and message.
    /// </summary>
    public const string ClansCommonUnableToJoin = "clans/common/error/unable-to-join-clan";
    public const string ClansCommonJoinErrorMessageLeaveFirst = "clans/common/error/join-clan-leave-first";
    public const string ClansCommonJoinErrorMessageCooldown = "clans/common/error/join-clan-cooldown";
    public const string ClansCommonErrorNotEnoughRatingToJoin = "clans/common/error/not-enough-rating-to-join";
    public const string ClansCommonErrorFailedToLoadClan = "clans/common/error/failed-to-load-clan";
    public const string ClansCommonErrorFailedToJoinClan = "clans/common/error/failed-to-join-clan";
    public const string ClansCommonErrorNotEnoughLevelToParticipateInClanActivityTitle = "clans/common/error/not-enough-level-to-participate-in-clan-activity/title";
    public const string ClansCommonErrorNotEnoughLevelToParticipateInClanActivityMessage = "clans/common/error/not-enough-level-to-participate-in-clan-activity/message";
    
    /// <summary>
    /// Search dialog keys cover the create prompt and button, an empty result text, search and
    /// results headings, and the search button.
    /// </summary>
    public const string ClansSearchDialogCreateDescription = "clans/search-dialog/create/description";
    public const string ClansSearchDialogNothingFound = "clans/search-dialog/nothing-found";
    public const string ClansSearchDialogCreateButton = "clans/search-dialog/create-button";
    public const string ClansSearchDialogSearchTitle = "clans/search-dialog/search-title";
    public const string ClansSearchDialogSearchResultsTitle = "clans/search-dialog/search-results-title";
    public const string ClansSearchDialogSearchButton = "clans/search-dialog/search-button";
    
    /// <summary>
    /// Two status messages, join request sent and join disabled, plus the members label of a search
    /// result item nested under item/.
    /// </summary>
    public const string ClansSearchDialogJoinRequestSentMessage = "clans/search-dialog/join-request-sent-message";
    public const string ClansSearchDialogJoinDisabledMessage = "clans/search-dialog/join-disabled-message";
    public const string ClansSearchDialogItemMembersTitle = "clans/search-dialog/item/members-title";
    
    /// <summary>
    /// The advanced search dialog has a title and a choose-country prompt, in its own
    /// search-advanced-dialog group.
    /// </summary>
    public const string ClansSearchAdvancedDialogTitle = "clans/search-advanced-dialog/title";
    public const string ClansSearchAdvancedDialogChooseCountry = "clans/search-advanced-dialog/choose-country";
    
    /// <summary>
    /// Creation dialog keys: field labels first, then a generic and a duplicate-name error message,
    /// then title and description pairs for each validation failure: not valid, name too short,
    /// name too long, description too short, description too long and a bad word.
    /// </summary>
    public const string ClansCreationDialogBadge = "clans/creation-dialog/badge";
    public const string ClansCreationDialogName = "clans/creation-dialog/name";
    public const string ClansCreationDialogDescriptoin = "clans/creation-dialog/description";
    public const string ClansCreationDialogType = "clans/creation-dialog/type";
    public const string ClansCreationDialogRequiredPvpRating = "clans/creation-dialog/required-pvp-rating";
    public const string ClansCreationDialogLocation = "clans/creation-dialog/location";
    public const string ClansCreationDialogCreate = "clans/creation-dialog/create";
    public const string ClansCreationDialogErrorMessage = "clans/creation-dialog/error-message";
    public const string ClansCreationDialogErrorMessageDuplicateName = "clans/creation-dialog/error-message-duplicate-name";
    public const string ClansCreationDialogNotValidTitle = "clans/creation-dialog/not-valid/title";
    public const string ClansCreationDialogNotValidDescription = "clans/creation-dialog/not-valid/description";
    public const string ClansCreationDialogNameShortTitle = "clans/creation-dialog/name-short/title";
    public const string ClansCreationDialogNameShortDescription = "clans/creation-dialog/name-short/description";
    public const string ClansCreationDialogNameLongTitle = "clans/creation-dialog/name-long/title";
    public const string ClansCreationDialogNameLongDescription = "clans/creation-dialog/name-long/description";
    public const string ClansCreationDialogDescriptionShortTitle = "clans/create-dialog/description-short/title";
    public const string ClansCreationDialogDescriptionShortDescription = "clans/create-dialog/description-short/description";
    public const string ClansCreationDialogDescriptionLongTitle = "clans/creation-dialog/description-long/title";
    public const string ClansCreationDialogDescriptionLongDescription = "clans/creation-dialog/description-long/description";
    public const string ClansCreationDialogBadWordTitle = "clans/creation-dialog/bad-word/title";
    public const string ClansCreationDialogBadWordDescription = "clans/creation-dialog/bad-word/description";
    
    /// <summary>
    /// Accept and decline errors use two groups, accept-join-request and decline-join-request, each
    /// with an error-title and an error-message.
    /// </summary>
    public const string ClansAcceptJoinRequestErrorTitle = "clans/accept-join-request/error-title";
    public const string ClansDeclineJoinRequestErrorTitle = "clans/decline-join-request/error-title";
    public const string ClansAcceptJoinRequestErrorMessage = "clans/accept-join-request/error-message";
    public const string ClansDeclineJoinRequestErrorMessage = "clans/decline-join-request/error-message";

    /// <summary>
    /// Title and message pair for searching without a name.
    /// </summary>
    public const string ClansSearchNoNameTitle = "clans/search/no-name-title";
    public const string ClansSearchNoNameMessage = "clans/search/no-name-message";
    
    /// <summary>
    /// The edit dialog reuses the creation fields above and adds only an edit label and its own
    /// error message.
    /// </summary>
    public const string ClansEditDialogEdit = "clans/edit-dialog/edit";
    public const string ClansEditDialogErrorMessage = "clans/edit-dialog/error-message";

    /// <summary>
    /// Identifiers in this stretch start with Clan rather than Clans, but the values still begin
    /// with clans/, so the identifier prefix says nothing about the key path.
    /// </summary>
    public const string ClanMemberRequestElementDescription = "clans/clan-member-request-element/description";
    public const string ClanMemberRequestDialogTitle = "clans/clan-member-request-dialog/title";

    /// <summary>
    /// Donation request element labels end in -prefix: card owned, card received and expire time.
    /// </summary>
    public const string ClanBaseDonationRequestElementCardOwnedPrefix = "clans/base-donation-request-element/card-owned-prefix";
    public const string ClanBaseDonationRequestElementCardReceivedPrefix = "clans/base-donation-request-element/card-received-prefix";
    public const string ClanBaseDonationRequestElementExpireTimePrefix = "clans/base-donation-request-element/expire-time-prefix";
    
    /// <summary>
    /// The player's donation request element has two alternative messages, request available and
    /// not available. The donation dialog adds a header and a limit message.
    /// </summary>
    public const string ClanPlayerDonationRequestElementRequestAvailableMessage = "clans/player-donation-request-element/request-available-message";
    public const string ClanPlayerDonationRequestElementRequestNotAvailableMessage = "clans/player-donation-request-element/request-not-available-message";
    public const string ClanDonationDialogHeaderMessage = "clans/donation-dialog/header-message";
    public const string ClanDonationDialogDonationLimitMessage = "clans/donation-dialog/donation-limit-message";
    
    /// <summary>
    /// Time-out keys give a header message and a body message for an expired donation request.
    /// </summary>
    public const string ClanDonationRequestTimeOutMessage = "clans/donation-request-time-out/message";
    public const string ClanDonationRequestTimeOutHeaderMessage = "clans/donation-request-time-out/header-message";

    /// <summary>
    /// The card confirmation dialog has a header and a message entry. The card selection dialog
    /// below has only a header.
    /// </summary>
    public const string ClanDonationRequestCardConfirmationDialogHeaderMessage = "clans/donation-request-card-confirmation-dialog/header-message";
    public const string ClanDonationRequestCardConfirmationDialogMessage = "clans/donation-request-card-confirmation-dialog/message";

    public const string ClanDonationRequestCardSelectionDialogHeaderMessage = "clans/donation-request-card-selection-dialog/header-message";

    /// <summary>
    /// Badge selection dialog keys: a title and a choose-color prompt.
    /// </summary>
    public const string ClansBadgeSelectDialogTitle = "clans/badge-select-dialog/title";
    public const string ClansBadgeSelectDialogChooseColor = "clans/badge-select-dialog/choose-color";

    /// <summary>
    /// Chat keys under clans/chat/: two action buttons, then status lines for joined, left, kicked,
    /// demoted, promoted, online, offline and edit, each formed as message-status- followed by the
    /// event.
    /// </summary>
    public const string ClanChatFriendlyMatchButton = "clans/chat/friendly-match-button";
    public const string ClanChatCardDonationButton = "clans/chat/card-donation-button";
    public const string ClanChatMessageStatusJoined = "clans/chat/message-status-joined";
    public const string ClanChatMessageStatusLeft = "clans/chat/message-status-left";
    public const string ClanChatMessageStatusKicked = "clans/chat/message-status-kicked";
    public const string ClanChatMessageStatusDemoted = "clans/chat/message-status-demoted";
    public const string ClanChatMessageStatusPromoted = "clans/chat/message-status-promoted";
    public const string ClanChatMessageStatusOnline = "clans/chat/message-status-online";
    public const string ClanChatMessageStatusOffline = "clans/chat/message-status-offline";
    public const string ClanChatMessageStatusEdit = "clans/chat/message-status-edit";
    public const string ClanChatMessageTimestamp = "clans/chat/message-timetamp";
    /// <summary>
    /// Accept and decline captions nest one level deeper under join-request-button/, apart from the
    /// join request message that follows.
    /// </summary>
    public const string ClanChatJoinRequestAcceptButton = "clans/chat/join-request-button/accept";
    public const string ClanChatJoinRequestDeclineButton = "clans/chat/join-request-button/decline";
    public const string ClanChatJoinRequestMessage = "clans/chat/join-request-message";
    public const string ClanChatChatButton = "clans/chat/chat-button";
    /// <summary>
    /// Empty, bad and cooldown messages each come as a title and a description. The cooldown pair
    /// uses the full word description, while the other two end in -desc.
    /// </summary>
    public const string ClanChatEmptyMessageTitle = "clans/chat/empty-message-title";
    public const string ClanChatEmptyMessageDesc = "clans/chat/empty-message-desc";
    public const string ClanChatBadMessageTitle = "clans/chat/bad-message-title";
    public const string ClanChatBadMessageDesc = "clans/chat/bad-message-desc";
    public const string ClansChatCooldownMessageTitle = "clans/chat/cooldown-message-title";
    public const string ClansChatCooldownMessageDescription = "clans/chat/cooldown-message-description";
    /// <summary>
    /// Header and message pair for chat being disabled during a tournament.
    /// </summary>
    public const string ClanChatTournamentDisableHeader  = "clans/chat/tournament-disable-header";
    public const string ClanChatTournamentDisableMessage = "clans/chat/tournament-disable-message";

    /// <summary>
    /// Clan info dialog labels for members and tournaments won, kept apart from the type and
    /// requirement labels that follow.
    /// </summary>
    public const string ClansInfoMemberTitle = "clans/clan-info-dialog/member-title";
    public const string ClansInfoTournamentWonTitle = "clans/clan-info-dialog/tournament-won-title";

    public const string ClansInfoTypeTitle = "clans/clan-info-dialog/type-title";
    public const string ClansInfoRequirePVPRatingTitle = "clans/clan-info-dialog/require-pvp-rating";
    public const string ClansInfoLocationTitle = "clans/clan-info-dialog/location-title";
    public const string ClansInfoEditButton = "clans/clan-info-dialog/edit-button";
    /// <summary>
    /// Leaving has one title and three message entries: the plain message and two warnings, one for
    /// a leader and one for a tournament. The unable-to-leave pair covers a minimum condition.
    /// </summary>
    public const string ClansInfoCancelRequest = "clans/clan-info-dialog/cancel-request";
    public const string ClansInfoCancelRequestMessage = "clans/clan-info-dialog/cancel-request-message";
    public const string ClansInfoLeaveMessageTitle = "clans/clan-info-dialog/leave-message-title";
    public const string ClansInfoLeaveMessage = "clans/clan-info-dialog/leave-message";
    public const string ClansInfoLeaveMessageLeaderWarning = "clans/clan-info-dialog/leave-message-leader-warning";
    public const string ClansInfoLeaveMessageTournamentWarning = "clans/clan-info-dialog/leave-message-tournament-warning";
    public const string ClansInfoUnableToLeaveMinimumTitle = "clans/clan-info-dialog/unable-to-leave-minimum-title";
    public const string ClansInfoUnableToLeaveMinimumMessage = "clans/clan-info-dialog/unable-to-leave-minimum-message";
    /// <summary>
    /// Two type labels, overall and tournament, nested under clans/clan-info-dialog/type/.
    /// </summary>
    public const string ClansInfoTypeOverall = "clans/clan-info-dialog/type/overall";
    public const string ClansInfoTypeTournament = "clans/clan-info-dialog/type/tournament";

    /// <summary>
    /// The values use member-info-element, although the identifiers say MemberElement.
    /// </summary>
    public const string ClansMemberElementDonate = "clans/member-info-element/donate";
    public const string ClansMemberElementBattlePlayed = "clans/member-info-element/battle-played";
    public const string ClansMemberElementTournamentScore = "clans/member-info-element/tournament-score";

    /// <summary>
    /// The online label for the members tab nests three segments below clan-info-dialog.
    /// </summary>
    public const string ClansInfoTabMembersOnline = "clans/clan-info-dialog/tab/members/online";

    /// <summary>
    /// Four button keys, then title and message pairs for promote, promote to leader, demote and
    /// kick, plus kick cooldown and the minimum check.
    /// </summary>
    public const string ClansEditMemberPromoteButton = "clans/edit-member-popup/promote-button";
    public const string ClansEditMemberDemoteButton = "clans/edit-member-popup/demote-button";
    public const string ClansEditMemberKickButton = "clans/edit-member-popup/kick-button";
    public const string ClansEditMemberDoneButton = "clans/edit-member-popup/done-button";
    public const string ClansEditMemberPromoteConfirmTitle = "clans/edit-member-popup/promote-confirm-title";
    public const string ClansEditMemberPromoteConfirmMessage = "clans/edit-member-popup/promote-confirm-message";
    public const string ClansEditMemberPromoteLeaderTitle = "clans/edit-member-popup/promote-leader-title";
    public const string ClansEditMemberPromoteLeaderMessage = "clans/edit-member-popup/promote-leader-message";
    public const string ClansEditMemberDemoteConfirmTitle = "clans/edit-member-popup/demote-confirm-title";
    public const string ClansEditMemberDemoteConfirmMessage = "clans/edit-member-popup/demote-confirm-message";
    public const string ClansEditMemberKickConfirmTitle = "clans/edit-member-popup/kick-confirm-title";
    public const string ClansEditMemberKickConfirmMessage = "clans/edit-member-popup/kick-confirm-message";
    public const string ClansEditMemberKickCooldownTitle = "clans/edit-member-popup/kick-cooldown-title";
    public const string ClansEditMemberKickCooldownMessage = "clans/edit-member-popup/kick-cooldown-message";
    public const string ClansEditMemberUnableToKickMinimumTitle = "clans/edit-member-popup/unable-to-kick-minimum-title";
    public const string ClansEditMemberUnableToKickMinimumMessage = "clans/edit-member-popup/unable-to-kick-minimum-message";

    /// <summary>
    /// Friendly sparring keys: a waiting message, a warning dialog title and message, and a
    /// cancelled-match error.
    /// </summary>
    public const string ClansFriendlySparringWaitingMessage = "clans/friendly-sparring/waiting-message";
    public const string ClansFriendlySparringWarningMessageDialogTitle = "clans/friendly-sparring/warning-message-dialog-title";
    public const string ClansFriendlySparringWarningMessageDialogMessage = "clans/friendly-sparring/warning-message-dialog-message";
    public const string ClansFriendlySparringMatchCancelledErrorMessage = "clans/friendly-sparring/match-cancelled-error-message";
    
    /// <summary>
    /// A second leave confirmation group under clans/leave-clan-dialog/, separate from the
    /// leave-message keys of the clan info dialog above.
    /// </summary>
    public const string ClansLeaveClanDialogConfirmationTitle = "clans/leave-clan-dialog/title";
    public const string ClansLeaveClanDialogConfigmtionMessage = "clans/leave-clan-dialog/message";
    
    #endregion

    #region Tournament

    /// <summary>
    /// Coming-soon title and message pair at the top level of tournament/.
    /// </summary>
    public const string TournamnetComingSoonTitle = "tournament/coming-soon-title";
    public const string TournamnetComingSoonMessage = "tournament/coming-soon-message";

    /// <summary>
    /// Title and message pairs for having no clan and for being qualified, both directly under
    /// tournament/.
    /// </summary>
    public const string TournamentNoClanPopupTitle = "tournament/no-clan-popup-title";
    public const string TournamentNoClanPopupMessage = "tournament/no-clan-popup-message";

    public const string TournamentQualifiedPopupTitle = "tournament/qualified-popup-title";
    public const string TournamentQualifiedPopupMessage = "tournament/qualified-popup-message";

    /// <summary>
    /// Title and message pair for the special rules popup, separate from the rules/ group further
    /// down.
    /// </summary>
    public const string TournamentSpecialRulesPopupTitle = "tournament/special-rules-popup-title";
    public const string TournamentSpecialRulesPopupMessage = "tournament/special-rules-popup-message";

    /// <summary>
    /// Short section labels sit directly under tournament/, one level deep. tournament/overview
    /// here is a single label, while other keys extend the same word into a group, such as
    /// tournament/overview/online.
    /// </summary>
    public const string TournamentRounds = "tournament/rounds";
    public const string TournamentRound = "tournament/round";
    public const string TournamentOverview = "tournament/overview";
    public const string TournamentRewards = "tournament/rewards";
    public const string TournamentRules = "tournament/rules";
    public const string TournamentSummary = "tournament/summary";
    public const string TournamentLeaderboard = "tournament/leaderboard";

    /// <summary>
    /// Common tournament labels under tournament/common/: win rewards, scores, battles played and a
    /// view-rules link.
    /// </summary>
    public const string TournamentCommonWinRewards = "tournament/common/win-rewards";
    public const string TournamentCommonTournamentScores = "tournament/common/tournament-scores";
    public const string TournamentCommonBattlePlayed = "tournament/common/battle-played";
    public const string TournamentCommonViewRules = "tournament/common/view-rules";

    /// <summary>
    /// A single entry for wins rewards in a detail reward row.
    /// </summary>
    public const string TournamentDetailRewardRowWinsRewards = "tournament/detail-reward-row/wins-rewards";

    /// <summary>
    /// Result row labels for win, lose and draw, separate from the battle and replay result texts.
    /// </summary>
    public const string TournamentResultRowItemWin = "tournament/result-row-item/win";
    public const string TournamentResultRowItemLose = "tournament/result-row-item/lose";
    public const string TournamentResultRowItemDraw = "tournament/result-row-item/draw";

    /// <summary>
    /// The value ends in data-in-processing, although the identifier says InProcess.
    /// </summary>
    public const string TournamentDataInProcess = "tournament/data-in-processing";

    /// <summary>
    /// Overview keys cover status labels, the round date format, registration and its failure,
    /// battle buttons, the remaining battle count, and contribution and edit-character buttons.
    /// </summary>
    public const string TournamentOverviewOnline = "tournament/overview/online";
    public const string TournamentOverviewRoundDateFormat = "tournament/overview/round-date-format";
    public const string TournamentOverviewRegisterNow = "tournament/overview/register-now";
    public const string TournamentOverviewUnableToRegister = "tournament/overview/unable-to-register";
    public const string TournamentOverviewUnableToRegisterMessage = "tournament/overview/unable-to-register-message";
    /// <summary>
    /// Four status entries: started and ended, each with a -not-registered variant, so registration
    /// status selects between two keys for the same phase.
    /// </summary>
    public const string TournamentOverviewTournamentStarted = "tournament/overview/tournament-started";
    public const string TournamentOverviewTournamentEnded = "tournament/overview/tournament-ended";
    public const string TournamentOverviewTournamentStartedNotRegistered = "tournament/overview/tournament-started-not-registered";
    public const string TournamentOverviewTournamentEndedNotRegistered = "tournament/overview/tournament-ended-not-registered";
    public const string TournamentOverviewBattleNow = "tournament/overview/battle-now";
    public const string TournamentOverviewRemainingBattle = "tournament/overview/remaining-battle";
    public const string TournamentOverviewContributionButton = "tournament/overview/contribution-button";
    public const string TournamentOverviewEditCharacterButton = "tournament/overview/edit-character-button";
    /// <summary>
    /// The contribution popup title has its own group, separate from the overview's contribution
    /// button.
    /// </summary>
    public const string TournamentContributionPopupTitle = "tournament/contribution-popup/title";

    /// <summary>
    /// The full record popup has a title and labels for current rank and current scores.
    /// </summary>
    public const string TournamentFullRecordPopupTitle = "tournament/full-record-popup/title";
    public const string TournamentFullRecordPopupCurrentRank = "tournament/full-record-popup/current-rank";
    public const string TournamentFullRecordPopupCurrentScores = "tournament/full-record-popup/current-scores";

    /// <summary>
    /// Pending-state keys use overview-pending/, a separate group from overview/.
    /// </summary>
    public const string TournamentOverviewPendingStartIn = "tournament/overview-pending/start-in";
    public const string TournamentOverviewPendingProcessFinal = "tournament/overview-pending/process-final";
    public const string TournamentOverviewPendingFinalRound = "tournament/overview-pending/final-round";

    /// <summary>
    /// A single entry for a tournament that was force-ended, kept in the overview group.
    /// </summary>
    public const string TournamentOverviewForceEndedTournament = "tournament/overview/force-ended-tournament";

    /// <summary>
    /// Three title and message pairs cover eligibility, special mode and scoring. Eligibility also
    /// has a minimum-clan-member entry nested one segment deeper.
    /// </summary>
    public const string TournamentRulesEligibilityAndCriteriaTitle = "tournament/rules/eligibility-and-criteria-title";
    public const string TournamentRulesEligibilityAndCriteriaMessage = "tournament/rules/eligibility-and-criteria-message";
    public const string TournamentRulesEligibilityAndCriteriaMinimumClanMember = "tournament/rules/eligibility-and-criteria/minimum-clan-member";
    public const string TournamentRulesSpecialModeTitle = "tournament/rules/special-mode-title";
    public const string TournamentRulesSpecialModeMessage = "tournament/rules/special-mode-message";
    public const string TournamentRulesScoringTitle = "tournament/rules/scoring-title";
    public const string TournamentRulesScoringMessage = "tournament/rules/scoring-message";

    /// <summary>
    /// Received reward keys: a double gold rewards label and dialog titles for round end and
    /// tournament end, with a tournament-end message.
    /// </summary>
    public const string TournamentReceivedRewardDoubleGoldRewards = "tournament/received-reward/double-gold-rewards";
    public const string TournamentReceivedRewardDialogRoundEndTitle = "tournament/received-reward-dialog/round-end-title";
    public const string TournamentReceivedRewardDialogTournamentEndTitle = "tournament/received-reward-dialog/tournament-end-title";
    public const string TournamentReceivedRewardDialogTournamentEndMessage = "tournament/received-reward-dialog/tournament-end-message";
    /// <summary>
    /// Both MVP messages sit in the received-reward-dialog group, one for round end and one for
    /// tournament end.
    /// </summary>
    public const string TournamentReceviedRewardDialogMvpRoundEndMessage = "tournament/received-reward-dialog/mvp-round-end-message";
    public const string TournamentReceviedRewardDialogMvpTournamentEndMessage = "tournament/received-reward-dialog/mvp-tournament-end-message";

    /// <summary>
    /// Summary sub-tab labels for results, rewards and MVP.
    /// </summary>
    public const string TournamentSummarySubTabResults = "tournament/summary/sub-tab-results";
    public const string TournamentSummarySubTabRewards = "tournament/summary/sub-tab-rewards";
    public const string TournamentSummarySubTabMvp = "tournament/summary/sub-tab-mvp";

    /// <summary>
    /// Countdown labels for round start and round end, reward row labels for tournament end and
    /// total wins, and entries for an opponent clan earning MVP, a clan not participating and a
    /// round without MVP.
    /// </summary>
    public const string TournamentSummaryRowItemRoundStartCountdown = "tournament/summary/row-item/round-start-countdown";
    public const string TournamentSummaryRowItemRoundEndCountdown = "tournament/summary/row-item/round-end-countdown";
    public const string TournamentSummaryRewardRowItemTournamentEnded = "tournament/summary/reward-row-item/tournament-ended";
    public const string TournamentSummaryRewardRowItemTotalWin = "tournament/summary/reward-row-item/total-win";
    public const string TournamentSummaryMVPOpponentClanEarnedMVP = "tournament/summary/mvp/opponent-clan-earned-mvp";
    public const string TournamentSummaryClanNotParticipate = "tournament/summary/clan-not-participate";
    public const string TournamentSummaryNoRoundMVP = "tournament/summary/no-round-mvp";

    /// <summary>
    /// Rewards keys come as three title and description pairs: tournament end, round end and battle
    /// end. A lone MVP bonus label follows.
    /// </summary>
    public const string TournamentRewardsTournamentEndTitle = "tournament/rewards/tournament-end/title";
    public const string TournamentRewardsTournamentEndDescription = "tournament/rewards/tournament-end/description";
    public const string TournamentRewardsRoundEndedRewardTitle = "tournament/rewards/round-ended-reward/title";
    public const string TournamentRewardsRoundEndedRewardDescription = "tournament/rewards/round-ended-reward/description";
    public const string TournamentRewardsBattleEndedRewardTitle = "tournament/rewards/battle-ended-reward/title";
    public const string TournamentRewardsBattleEndedRewardDescription = "tournament/rewards/battle-ended-reward/description";
    public const string TournamentRewardsMVPBonus = "tournament/rewards/mvp-bonus";

    /// <summary>
    /// Info dialog keys: a title and message for what a clan tournament is, then a clan matchmaking
    /// title with three messages and a battle matchmaking title with two.
    /// </summary>
    public const string TournamentInfoWhatIsClanTournamentTitle = "tournament/info-dialog/what-is-clan-tournament-title";
    public const string TournamentInfoWhatIsClanTournamentMessage = "tournament/info-dialog/what-is-clan-tournament-message";
    public const string TournamentInfoClanMatchMakingTitle = "tournament/info-dialog/clan-match-making-title";
    public const string TournamentInfoClanMatchMakingSimilarPerformanceMessage = "tournament/info-dialog/clan-match-making/similar-performance-message";
    public const string TournamentInfoClanMatchMakingCompareScoreMessage = "tournament/info-dialog/clan-match-making/compare-score-message";
    public const string TournamentInfoClanMatchMakingTotalScoreMessage = "tournament/info-dialog/clan-match-making/total-score-message";
    public const string TournamentInfoBattleMatchMakingTitle = "tournament/info-dialog/battle-match-making-title";
    public const string TournamentInfoBattleMatchMakingMatchWithMessage = "tournament/info-dialog/battle-match-making/match-with-message";
    public const string TournamentInfoBattleMatchMakingRandomMatchMessage = "tournament/info-dialog/battle-match-making/random-match-message";

    /// <summary>
    /// The final result label has its own final-result-dialog group.
    /// </summary>
    public const string TournamentFinalResult = "tournament/final-result-dialog/final-result";

    /// <summary>
    /// Tournament scores label for the battle result dialog, separate from
    /// tournament/common/tournament-scores.
    /// </summary>
    public const string TournamentBattleResultDialogTournamentScores = "tournament/battle-result-dialog/tournament-scores";

    /// <summary>
    /// An entry for a leaderboard with no tournament score.
    /// </summary>
    public const string TournamentLeaderboardNoTournamentScore = "tournament/leaderboard/no-tournament-score";

    #endregion

    #region Tutorial

    /// <summary>
    /// This second Tutorial region holds unlock dialogs and step messages. It shares the tutorial/
    /// prefix with the first-battle keys above, and each unlock dialog has a title and message
    /// pair.
    /// </summary>
    public const string TutorialClanUnlockDialogTitle = "tutorial/clan/unlock-dialog/title";
    public const string TutorialClanUnlockDialogMessage = "tutorial/clan/unlock-dialog/message";

    public const string TutorialTournamentUnlockDialogTitle = "tutorial/tournament/unlock-dialog/title";
    public const string TutorialTournamentUnlockDialogMessage = "tutorial/tournament/unlock-dialog/message";

    /// <summary>
    /// A single explain-panel entry for character creation.
    /// </summary>
    public const string TutorialCreateCharacterExplainPanel = "tutorial/create-character/explain-panel";

    /// <summary>
    /// Three numbered step messages, first to third, then two searching entries. The step order
    /// exists only in the wording of the values.
    /// </summary>
    public const string TutorialQuestDialogFirstStepMessage = "tutorial/quest-dialog/first-step-message";
    public const string TutorialQuestDialogSecondStepMessage = "tutorial/quest-dialog/second-step-message";
    public const string TutorialQuestDialogThirdStepMessage = "tutorial/quest-dialog/third-step-message";
    public const string TutorialQuestDialogSearchingQuestInfoMessage = "tutorial/quest-dialog/searching-quest-info-message";
    public const string TutorialQuestDialogSearchingQuestTitle = "tutorial/quest-dialog/searching-quest-title";

    /// <summary>
    /// Weapon switch tutorial pair: a title and a description.
    /// </summary>
    public const string TutorialWeaponSwitchTitle = "tutorial/switch-weapon/title";
    public const string TutorialWeaponSwitchDescription = "tutorial/switch-weapon/description";

    /// <summary>
    /// A single upgrade-new-card message in the card-upgrade tutorial group.
    /// </summary>
    public const string TutorialCardUpgradeUpgradeNewCardMessage = "tutorial/card-upgrade/upgrade-new-card-message";
    
    /// <summary>
    /// The card inventory and card info dialogs use numbered intro messages. The inventory dialog
    /// has intro-message-4 here, and the card info dialog has 4, 5 and 6.
    /// </summary>
    public const string TutorialCardInventoryDialogIntroMessage4 = "tutorial/card-inventory-dialog/intro-message-4";

    public const string TutorialCardInfoDialogIntroMessage4 = "tutorial/card-info-dialog/intro-message-4";
    public const string TutorialCardInfoDialogIntroMessage5 = "tutorial/card-info-dialog/intro-message-5";
    public const string TutorialCardInfoDialogIntroMessage6 = "tutorial/card-info-dialog/intro-message-6";

    /// <summary>
    /// Storytelling keys use one group with two entries, a tutorial dialog start and a quest screen
    /// text.
    /// </summary>
    public const string TutorialStorytellingStoryAlyshaTutorialDialogStart = "tutorial/storytelling/story-alysha-tutorial-dialog-start";
    public const string TutorialStorytellingStoryAlyshaQuestScreen = "tutorial/storytelling/story-alysha-quest-screen";

    #endregion

    #region Notification

    /// <summary>
    /// In-game clan notifications use seven event keys under
    /// notification/in-game-notification/clan/. They are distinct from the chat status keys under
    /// clans/chat/, which cover similar events.
    /// </summary>
    public const string InGameNotificationClanAccepted = "notification/in-game-notification/clan/accepted";
    public const string InGameNotificationClanDeclined = "notification/in-game-notification/clan/declined";
    public const string InGameNotificationClanPromoted = "notification/in-game-notification/clan/promoted";
    public const string InGameNotificationClanDemoted = "notification/in-game-notification/clan/demoted";
    public const string InGameNotificationClanKicked = "notification/in-game-notification/clan/kicked";
    public const string InGameNotificationClanDonated = "notification/in-game-notification/clan/donated";
    public const string InGameNotificationClanRequestToJoin = "notification/in-game-notification/clan/request-to-join";
    
    /// <summary>
    /// Tournament notifications for about to start, started, round about to end, ended and round
    /// ended.
    /// </summary>
    public const string NotificationTournamentAboutToStart = "notification/tournament/about-to-start";
    public const string NotificationTournamentStarted = "notification/tournament/started";
    public const string NotificationTournamentRoundAboutToEnd = "notification/tournament/round-about-to-end";
    public const string NotificationTournamentEnded = "notification/tournament/ended";
    public const string NotificationTournamentRoundEnded = "notification/tournament/round-ended";
    
    /// <summary>
    /// These values start with local-notification/, a separate top segment from notification/
    /// above. The quest group has a lone finding-completed header and an all-quest-ready header and
    /// body pair.
    /// </summary>
    public const string LocalNotificationQuestFindingCompletedHeader = "local-notification/quest/finding-completed/header";
    public const string LocalNotificationAllQuestReadyHeader = "local-notification/quest/all-quest-ready/header";
    public const string LocalNotificationAllQuestReadyBody = "local-notification/quest/all-quest-ready/body";
    
    /// <summary>
    /// The free lootbox group has three header and body pairs, for available, claim reminder and
    /// return reminder, nested under daily-rewards/free-lootbox/.
    /// </summary>
    public const string LocalNotificationFreeLootBoxAvailableHeader = "local-notification/daily-rewards/free-lootbox/available/header";
    public const string LocalNotificationFreeLootBoxAvailableBody = "local-notification/daily-rewards/free-lootbox/available/body";
    public const string LocalNotificationFreeLootBoxClaimReminderHeader = "local-notification/daily-rewards/free-lootbox/claim-reminder/header";
    public const string LocalNotificationFreeLootBoxClaimReminderBody = "local-notification/daily-rewards/free-lootbox/claim-reminder/body";
    public const string LocalNotificationFreeLootBoxReturnReminderHeader = "local-notification/daily-rewards/free-lootbox/return-reminder/header";
    public const string LocalNotificationFreeLootBoxReturnReminderBody = "local-notification/daily-rewards/free-lootbox/return-reminder/body";
    
    /// <summary>
    /// Header and body pair for an expired donation request, nested under
    /// local-notification/clan/donation-request/expired/.
    /// </summary>
    public const string LocalNotificationDonationRequestExpiredHeader = "local-notification/clan/donation-request/expired/header";
    public const string LocalNotificationDonationRequestExpiredBody = "local-notification/clan/donation-request/expired/body";
    #endregion

    #region Shop Offer

    /// <summary>
    /// Offer type labels, weekly and monthly, and an ends-in timer, under shop/offer/. The
    /// identifier says TimerEnds, while the value ends in ends-in.
    /// </summary>
    public const string ShopOfferTypeWeekly = "shop/offer/type-weekly";
    public const string ShopOfferTypeMonthly = "shop/offer/type-monthly";
    public const string ShopOfferTimerEnds = "shop/offer/ends-in";

    #endregion

    #region TGS

    /// <summary>
    /// Two keys under tgs/, a title and message pair for a feature that is not available.
    /// </summary>
    public const string TGSFeatureNotAvailableTitle = "tgs/feature-not-available-title";
    public const string TGSFeatureNotAvailableMessage = "tgs/feature-not-available-message";

    #endregion
    
    #region Dialog Messages
    
    /// <summary>
    /// Keys here start with setting/, singular, not the settings/ prefix of the Settings region.
    /// Rate-us, contact-us, Facebook login, help and feedback dialogs each have their own group.
    /// </summary>
    public const string RateUsDialogTitle = "setting/rate-us-dialog/title";
    public const string RateUsDialogDescription = "setting/rate-us-dialog/description";
    public const string ContactUsDialogTitle = "setting/contact-us-dialog/title";
    public const string LoginWithFacebookDialogTitle = "setting/login-with-facebook-dialog/title";
    public const string HelpDialogTitle = "setting/help-dialog/title";
    public const string FeedbackDialogTitle = "setting/feedback-dialog/title";
    public const string FeedbackDialogDescription = "setting/feedback-dialog/description";
    public const string FeedbackResponseDialogTitle = "setting/feedback-response-dialog/title";
    public const string FeedbackResponseDialogDescription = "setting/feedback-response-dialog/description";

    /// <summary>
    /// Redeem code keys: a dialog title, then response keys as three title and description pairs,
    /// for success, failure and an invalid code.
    /// </summary>
    public const string RedeemCodeDialogTitle = "setting/redeem-code-dialog/title";
    public const string RedeemCodeResponseDialogSuccessTitle = "setting/redeem-code-response-dialog/success-title";
    public const string RedeemCodeResponseDialogSuccessDescription = "setting/redeem-code-response-dialog/sucess-description";
    public const string RedeemCoderesponseDialogFailureTitle = "setting/redeem-code-response-dialog/failure-title";
    public const string RedeemCodeResponseDialogFailureDescription = "setting/redeem-code-response-dialog/failure-description";
    public const string RedeemCodeResponseDialogInvalidCodeTitle = "setting/redeem-code-response-dialog/invalid-code-title";
    public const string RedeemCodeResponseDialogInvalidcodeDescription = "setting/redeem-code-response-dialog/invalid-code-description";
    
    /// <summary>
    /// The language change dialog title also uses the singular setting/ prefix.
    /// </summary>
    public const string LanguageChangeDialogTitle = "setting/language-change-dialog/title";

    /// <summary>
    /// news/ is a top segment used only by this key.
    /// </summary>
    public const string NewsTitle = "news/title";
    
    #endregion
}
