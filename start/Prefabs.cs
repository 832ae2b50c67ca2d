// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using TaltaTix.Hope;
using TaltaTix.Hope.Leaderboard;
using System.Linq;
using System.Reflection;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Clans.Donation;
using TaltaTix.Hope.UI.Clans.Tournament;
using TaltaTix.Hope.UI.Clans.Tournament.Overview;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Common.QuickMenu;
using TaltaTix.Hope.UI.Equipment;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UI.Leaderboard;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.MatchHistory;
using TaltaTix.Hope.UI.Npc;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Hope.UI.Rank;
using TaltaTix.Hope.UI.Settings;
using TaltaTix.Hope.UI.Social;
using TaltaTix.Hope.UI.Title;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using TaltaTix.UI.CardManagement;
using TaltaTix.Hope.UI.AchievementsManagement;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UI.News;
using TaltaTix.Hope.UI.Settings;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UI.Social;
using System.Collections;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using TaltaTix.Sound.Enum;
using UnityEngine;
using Object = UnityEngine.Object;
using TaltaTix.Utilities;
using UnityEngine.Headless;
using UnityEngine.UI;

namespace Hope.Start
{
    /// <summary>
    /// Builds dialog and component prefabs in code: Create makes a prefab of a type with
    /// Engine.CreatePrefab and gives it, from tables keyed by component type, what its asset would
    /// hold. Create first adds the root's named children, then walks its components adding built
    /// parts, own prefabs, templates, placed prefabs, values and extra components, then runs the
    /// root's Wiring entry. After that it points empty references at ancestors over one or more
    /// fill passes and ends by filling config assets, sounds and row data. Create calls itself for
    /// each nested prefab, so a type's table entries apply wherever it is made. Link and Refer
    /// destroy the blank objects they replace, and the static Filled set keeps each config asset
    /// from being filled twice.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Each listed type becomes a child of the key type's prefab, named after its type with a
        /// lowercase first letter, so BackButton gives a child named backButton.
        /// </summary>
        private static readonly Dictionary<Type, Type[]> Contents = new Dictionary<Type, Type[]>
        {
            [typeof(TitleDialog)] = new[] { typeof(DebugInfoBottomPanel) },
            [typeof(MainMenuDialog)] = new[]
            {
                typeof(PlayerProfilePanel), typeof(PVPInfoPanel), typeof(SoftCurrencyButton), typeof(HardCurrencyButton),
                typeof(QuestButton), typeof(ShopButton), typeof(LootBoxButton), typeof(DailyRewardsButton), typeof(AchievementButton),
                typeof(RankingButton), typeof(MatchHistoryButton), typeof(SocialButton), typeof(ProfileButton), typeof(NewsButton),
                typeof(SettingsButton),
            },
            [typeof(InventoryDialog)] = new[] { typeof(BackButton) },
            [typeof(EquipmentDialog)] = new[] { typeof(BackButton) },
            [typeof(PlayerProfileDialog)] = new[] { typeof(BackButton) },
            [typeof(CameraToScreenshotDialog)] = new[] { typeof(BackButton) },
            [typeof(LoginWithFacebookDialog)] = new[] { typeof(BackButton) },
            [typeof(TournamentDialog)] = new[] { typeof(BackButton) },
            [typeof(ClansSearchDialog)] = new[] { typeof(BackButton) },
            [typeof(TournamentInfoDialog)] = new[] { typeof(BackButton) },
            [typeof(TournamentReceivedRewardDialog)] = new[] { typeof(BackButton) },
            [typeof(RedeemCodeDialog)] = new[] { typeof(BackButton) },
            [typeof(EquipmentInfoDialog)] = new[] { typeof(BackButton) },
            [typeof(EnhanceEquipmentDialog)] = new[] { typeof(BackButton) },
            [typeof(OfferDetailsDialog)] = new[] { typeof(BackButton) },
            [typeof(TaltaTix.Hope.UI.BattleFlow.MatchmakingDialog)] = new[] { typeof(CancelMatchmakingButton) },
            [typeof(AchievementsDialog)] = new[] { typeof(TopBar) },
            [typeof(MatchHistoryDialog)] = new[] { typeof(TopBar) },
            [typeof(SocialNotConnectedDialog)] = new[] { typeof(TopBar) },
            [typeof(SocialFriendsListDialog)] = new[] { typeof(TopBar) },
            [typeof(NewSettingDialog)] = new[]
            {
                typeof(DebugInfoBottomPanel), typeof(ChangeLanguageButton), typeof(HelpButton), typeof(RateUsButton),
                typeof(RedeemCodeButton), typeof(ContactUsButton), typeof(FAQButton), typeof(ButtonCredits), typeof(LoginWithFacebookButton),
            },
        };

        // The concrete component a dialog's field of an abstract type holds.
        private static readonly Dictionary<Type, (string Field, Type Concrete)[]> Concrete = new Dictionary<Type, (string, Type)[]>
        {
            // Each pair makes a new child of the concrete type, named as the field, and stores it
            // in that field.
            [typeof(CardInventoryDialog)] = new[] { ("cardToBeFoundPanel", typeof(UndiscoveredCardsPanel)), ("lockedPanel", typeof(LockedCardsPanel)) },
        };

        // The shared prefab each PrefabPlaceholder field of a component places (its asset names it).
        private static readonly Dictionary<Type, (string Field, Type Holds)[]> Placed = new Dictionary<Type, (string, Type)[]>
        {
            // For each pair Create puts a fresh full prefab of the held type into the
            // placeholder's prefab field; a placeholder field that is still null makes Create fill
            // the owner first.
            [typeof(InventoryDialogPerksItem)] = new[] { ("equipmentPlaceholder", typeof(EquipmentHolder)) },
            [typeof(CardInventoryDialog)] = new[] { ("curvePlaceholder", typeof(UICurve)), ("topBarPlaceholder", typeof(TopBar)) },
            [typeof(CardInfoDialog)] = new[] { ("topBarPlaceholder", typeof(TopBar)) },
            [typeof(CardUpgradeDialog)] = new[] { ("npcPanelPlaceholder", typeof(NpcPanel)) },
            [typeof(CardUpgradeSuccessPopup)] = new[] { ("cardHolderPlaceholder", typeof(CardHolder)) },
            [typeof(NpcLevelUpDialog)] = new[] { ("npcPanelPlaceholder", typeof(NpcPanel)) },
            [typeof(EquipmentDialog)] = new[] { ("curvePlaceholder", typeof(UICurve)) },
            [typeof(EquipmentInfoDialog)] = new[] { ("equipmentPrefabPlaceholder", typeof(EquipmentHolder)) },
            [typeof(EnhanceEquipmentDialog)] = new[] { ("npcPlaceholder", typeof(NpcPanel)) },
            [typeof(EnhanceEquipmentDialogSelection)] = new[] { ("equipmentHolderPlaceholder", typeof(EquipmentHolder)) },
            [typeof(EnhanceEquipmentDialogSuccess)] = new[] { ("equipmentHolderPlaceholder", typeof(EquipmentHolder)) },
            [typeof(LeaderboardDialog)] = new[] { ("topbarPlaceholder", typeof(TopBar)) },
            [typeof(PlayerProfileDialog)] = new[] { ("curvePlaceholder", typeof(TaltaTix.Hope.UI.UICurve)) },
            [typeof(PVPRankInfoDialog)] = new[] { ("topBarPlaceholder", typeof(TopBar)) },
            [typeof(LootBoxDialog)] = new[] { ("topBarPlaceholder", typeof(TopBar)) },
            [typeof(LootBoxRewardDialog)] = new[] { ("topBarPlaceHolder", typeof(TopBar)) },
            [typeof(ShopDialog)] = new[]
            {
                ("topBarPlaceHolder", typeof(TopBar)), ("curvePlaceholder", typeof(TaltaTix.Hope.UI.UICurve)), ("npcPanelPlaceholder", typeof(NpcPanel)),
            },
            [typeof(RewardItem)] = new[] { ("cardPrefabHolder", typeof(CardHolder)), ("equipmentPrefabHolder", typeof(EquipmentHolder)) },
            [typeof(ShopEquipmentItemUI)] = new[] { ("equipmentPrefabHolder", typeof(EquipmentHolder)) },
            [typeof(ShopReceivedEquipmentPopup)] = new[] { ("equipmentHolderPlaceholder", typeof(EquipmentHolder)) },
            [typeof(IAPResponseDialog)] = new[] { ("npcPanelPlaceholder", typeof(NpcPanel)) },
            [typeof(OfferEquipmentItem)] = new[] { ("equipmentPrefabPlaceholder", typeof(EquipmentHolder)) },
            [typeof(NewsDialog)] = new[] { ("topBarPlaceholder", typeof(TopBar)) },
            [typeof(NewSettingDialog)] = new[] { ("prefabPlaceHolder", typeof(TopBar)) },
            [typeof(PVPRankCardRewardItem)] = new[] { ("prefabPlaceholder", typeof(CardHolder)) },
            [typeof(PVPRankEquipmentRewardItem)] = new[] { ("prefabPlaceholder", typeof(EquipmentHolder)) },
            [typeof(MatchHistoryPlayerInfo)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(MatchHistoryOpponentInfo)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(LeaderboardItemUI)] = new[] { ("clanBadgePrefabPlaceHolder", typeof(ClanBadge)) },
            [typeof(QuestDialog)] = new[] { ("prefabPlaceholder", typeof(TopBar)), ("npcPanelPlaceholder", typeof(NpcPanel)) },
            [typeof(ClanCreationDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("topbarPrefabPlaceholder", typeof(TopBar)) },
            [typeof(ClanEditDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("topbarPrefabPlaceholder", typeof(TopBar)) },
            [typeof(ClanDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("topBarPrefabPlaceHolder", typeof(TopBar)) },
            [typeof(ClanBadgePanel)] = new[] { ("badgePlaceholder", typeof(ClanBadge)) },
            [typeof(PlayerDonationRequestElement)] = new[] { ("prefabPlaceholder", typeof(CardHolder)) },
            [typeof(ClanMemberDonationRequestElement)] = new[] { ("prefabPlaceholder", typeof(CardHolder)) },
            [typeof(DonationRequestCardConfirmationDialog)] = new[] { ("prefabPlaceHolder", typeof(CardHolder)) },
            [typeof(DonationClaimDialog)] = new[] { ("prefabPlaceholder", typeof(CardHolder)) },
            [typeof(DetailRewardRow)] = new[] { ("battleWinStatePlaceholder", typeof(BattleWinStateHolder)) },
            [typeof(TournamentClanLeaderboardRowItem)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(TournamentClanResultRowItem)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(TournamentClanFullRecordDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(TournamentOverviewResult)] = new[] { ("resultRowPlaceHolder", typeof(TournamentClanResultRowItem)) },
            [typeof(TournamentOverviewStarted)] = new[] { ("npcPlaceholder", typeof(NpcPanel)) },
            [typeof(TournamentOverviewStartedBattle)] = new[] { ("playerClanBadgePlaceholder", typeof(ClanBadge)), ("opponentClanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(SummaryMVP)] = new[] { ("rowEndedPlaceholder", typeof(SummaryMVPEndedRow)) },
            [typeof(SummaryReward)] = new[] { ("rowEndedPlaceholder", typeof(SummaryRewardEndedRow)) },
            [typeof(TournamentEndedMvpResult)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("clanMemberFramePlaceholder", typeof(ClanMemberFrame)) },
            [typeof(TaltaTix.Hope.UI.BattleFlow.Result.BattleResultDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(TournamentRoundEndedResult)] = new[]
            {
                ("battleResultHolder", typeof(BattleWinStateHolder)), ("mvpPanelHolder", typeof(SummaryMVPEndedRow)),
                ("playerClanBadgeHolder", typeof(ClanBadge)), ("opponentClanBadgeHolder", typeof(ClanBadge)),
            },
        };

        // The values a component's asset gives its serialized fields, and the components its object carries besides.
        private static readonly Dictionary<Type, (string Field, object Value)[]> Values = new Dictionary<Type, (string, object)[]>
        {
            // Set in Create's per-component pass after built parts, own prefabs, templates and
            // placed prefabs; the first (object) cast in each array makes the tuples' value type
            // object. For EquipmentStatHolder, index i gives result i − 1: red for −1, white for
            // 0, green for 1.
            [typeof(QuestProgressBarController)] = new[] { ("progressTextFormat", (object)"{0}/{1}") },
            [typeof(DonationRequestCardSelectionDialog)] = new[] { ("cardRowHeight", (object)244f) },
            [typeof(DonationClaimDialog)] = new[] { ("donorElementHeight", (object)100f), ("receivedCardAspectRatio", 0.7f), ("poolOptions", LongRent()) },
            [typeof(EmoteInventoryDialog)] = new[] { ("poolOptions", (object)LongRent()) },
            [typeof(EmoteInventoryRow)] = new[] { ("poolOptions", (object)LongRent()) },
            [typeof(CardOfferContainer)] = new[] { ("itemPerRow", (object)4) },
            [typeof(AchievementsDialog)] = new[] { ("poolOptions", (object)LongRent()) },
            [typeof(SummaryResult)] = new[] { ("poolOptions", (object)LongRent()) },
            [typeof(SummaryReward)] = new[] { ("poolOptions", (object)LongRent()) },
            [typeof(SummaryMVP)] = new[] { ("poolOptions", (object)LongRent()) },
            [typeof(TournamentLeaderboard)] = new[] { ("poolOption", (object)LongRent()) },
            [typeof(TournamentFinalResultDialog)] = new[] { ("poolOptions", (object)LongRent()) },
            [typeof(TournamentContributionDialog)] = new[] { ("poolOptions", (object)LongRent()) },
            [typeof(TournamentClanFullRecordDialog)] = new[] { ("poolOptions", (object)LongRent()) },
            [typeof(LootboxAndCurrencyOfferContainer)] = new[] { ("itemPerRow", (object)3) },
            [typeof(PVPRankCardRewardContainer)] = new[] { ("itemPerRow", (object)4) },
            [typeof(PVPRankEquipmentRewardContainer)] = new[] { ("itemPerRow", (object)4) },
            [typeof(CutScenesPlayerDialog)] = new[] { ("soundTypeID", (object)(SoundTypeID.Serializable)SoundTypeID.Cutscene) },
            [typeof(PVPRankIconPanel)] = new[]
            {
                ("moveToNearestMaxDelta", (object)40f), ("moveToTargetMaxDelta", 40f), ("minDistance", 1f), ("nextRankDuration", 0.5f),
            },
            // The colour codes (hex, no '#') of the highlighted words their texts format in.
            [typeof(CardDonationTab)] = new[] { ("donationLimitColorCode", (object)"78BECD") },
            [typeof(ClanMemberDonationRequestElement)] = new[] { ("clanMemberRoleColorCode", (object)"F2C14E") },
            [typeof(PlayerDonationRequestElement)] = new[] { ("clanMemberRoleColorCode", (object)"F2C14E"), ("colorCodeWaitinTimeInfo", "78BECD") },
            // A stat holder's colour and blank icon for a compared value that is less, equal or greater.
            [typeof(EquipmentStatHolder)] = new[] { ("compareUIConfigs", (object)new[] { Color.red, Color.white, Color.green }.Select((color, i) =>
                Art(new EquipmentStatHolder.CompareResultUIConfig { Result = (EquipmentStatHolder.StatCompareResult)(i - 1), Color = color })).ToArray()) },
        };

        /// <summary>
        /// A component type and the one extra component Create adds to its object, only when the
        /// object has none of that type yet.
        /// </summary>
        private static readonly Dictionary<Type, Type> Carries = new Dictionary<Type, Type>
        {
            [typeof(QuestLootBoxInfoButton)] = typeof(Image),
            [typeof(TaltaTix.Hope.UI.QuestMainButton)] = typeof(Image),
            [typeof(QuestRerollButton)] = typeof(Image),
            [typeof(LeaderboardPanel)] = typeof(ScrollRect),
            [typeof(TaltaTix.Hope.UI.BattleFlow.Battle.SpeedReplayLoopButton)] = typeof(Image),
            [typeof(ShopPromotionItem)] = typeof(HorizontalLayoutGroup),
        };

        // Dialogs whose asset wires its nested parts: list rows made from their own prefabs, renderers pointing back at
        // their tab, and parts nested deeper than the placeholders reach.
        private static readonly Dictionary<Type, Action<Component>> Wiring = new Dictionary<Type, Action<Component>>
        {
            [typeof(ClanDialog)] = ClanTabs,
            [typeof(TaltaTix.Hope.UI.BattleFlow.Battle.BattleDialog)] = Battle.FillBattleDialog,
            [typeof(TaltaTix.Hope.UI.BattleFlow.Result.BattleResultDialog)] = Battle.FillBattleResultDialog,
            [typeof(ClanMemberRequestDialog)] = dialog =>
            {
                // Refer points the renderer's dialog field at this dialog and destroys the blank
                // that stood there; row height and pool options follow, and the list's scroll view
                // gets 1000 units of height.
                Refer(dialog, "requestElementRendererController", "dialog");
                Placeholders.SetField(dialog, "clanMemberRequestElementHeight", 100f);
                Placeholders.SetField(dialog, "poolOptions", LongRent());
                ScrollView(Field(dialog, "requestElementRendererController"));
            },
            [typeof(LeaderboardDialog)] = LeaderboardParts,
            [typeof(SocialFriendsListDialog)] = LeaderboardPanelParts,
            [typeof(LoginWithFacebookDialog)] = LinksOnConnect,
            [typeof(SocialNotConnectedDialog)] = LinksOnConnect,
            [typeof(PlayerProfileDialog)] = ProfileParts,
            [typeof(ShopDialog)] = ShopParts,
            [typeof(BankShopPanel)] = BankParts,
            [typeof(CharacterShopPanel)] = CharacterParts,
            [typeof(CameraToScreenshotDialog)] = dialog =>
                Placeholders.SetField(dialog, "S3UploadConfig", Resources.Load<TaltaTix.Backend.S3.S3Config>("Config/Social/S3Config")),
            [typeof(EmoteShopPanel)] = panel =>
            {
                // The curve layout controller goes on the panel itself; the emote items, made from
                // EmoteIconUI, are pooled as emote and bend along it.
                Component curve = Curve(panel);
                Link(panel, "curveController", curve);
                CurveItems(panel, "curveItemController", typeof(EmoteIconUI), "emote", curve);
            },
            [typeof(MatchHistoryDialog)] = dialog =>
            {
                // true also finds the render controller on an inactive object; it gets the dialog
                // as its replay dialog and a scroll view the size of the reference screen.
                Link(dialog.GetComponentInChildren<MatchHistoryRenderController>(true), "replayDialog", dialog);
                InView(dialog.GetComponentInChildren<MatchHistoryRenderController>(true));
                // The dialog's own pool options keep rented items while the list shows them.
                Placeholders.SetField(dialog, "poolOption", LongRent());
            },
            [typeof(TournamentDialog)] = TournamentTabs,
            // The battle result loads the rank-progress dialog by its asset path; its rank info shows once a rise has played.
            [typeof(RankProgressDialog)] = dialog =>
            {
                // Registering the dialog's own object makes that path give this same prefab; the
                // rank info holder starts hidden.
                Engine.RegisterPrefab("AssetBundles/UI/Dialogs/RankProgressDialog", dialog.gameObject);
                ((GameObject)Field(dialog, "rankInfoPanelHolder")).SetActive(false);
            },
            [typeof(AchievementsDialog)] = dialog => InView((Component)Field(dialog, "renderController")),
            [typeof(TournamentSummary)] = summary => Tabs(summary, "contentData", "SubTab", "tabName", new (object, Type)[]
            {
                (TournamentSummary.SummaryTab.Results, typeof(SummaryResult)), (TournamentSummary.SummaryTab.Rewards, typeof(SummaryReward)),
                (TournamentSummary.SummaryTab.MVP, typeof(SummaryMVP)),
            }),
            [typeof(SummaryResult)] = summary => Refer(summary, "renderController", "dialog"),
            [typeof(SummaryReward)] = summary => Refer(summary, "renderController", "dialog"),
            [typeof(SummaryMVP)] = summary => Refer(summary, "renderController", "dialog"),
            [typeof(DonationClaimDialog)] = dialog =>
            {
                // The same pattern as the member request dialog: back-reference first, then the
                // sized scroll view.
                Refer(dialog, "donorElementRenderController", "dialog");
                ScrollView(Field(dialog, "donorElementRenderController"));
            },
            [typeof(TournamentLeaderboard)] = leaderboard => Refer(leaderboard, "renderController", "dialog"),
            [typeof(TournamentFinalResultDialog)] = dialog => Refer(dialog, "renderController", "dialog"),
            [typeof(TournamentContributionDialog)] = dialog => Refer(dialog, "renderController", "dialog"),
            [typeof(TournamentClanFullRecordDialog)] = dialog => Refer(dialog, "renderController", "dialog"),
            [typeof(EquipmentDialog)] = EquipmentTabs,
            // The success panel's buttons are in its container, shown only on a success.
            [typeof(RedeemCodeResponseDialog)] = dialog => Nest(dialog, "redeemSuccessContainer", "goToInboxButton", "successOkayButton"),
            // The empty inventory's text and its buy-more button (opening the shop, with its label) sit in the panel shown only with no loot box,
            // the box's texts and info button in the one shown with a box.
            [typeof(LootBoxDialog)] = dialog =>
            {
                // Order matters: the buy-more button is replaced by a new child inside the empty
                // panel before its text moves under it; moving the text first would put it under
                // the blank that Link then destroys.
                Nest(dialog, "emptyInventoryPanel", "inventoryEmptyText");
                Link(dialog, "buyMoreButton", Child(TransformOf(Field(dialog, "emptyInventoryPanel")), typeof(BuyMoreButton), "buyMoreButton"));
                Nest(dialog, "buyMoreButton", "buyMoreText");
                // The box's name, detail, selection index and info button move under the inventory
                // panel.
                Nest(dialog, "inventoryPanel", "boxName", "boxDetail", "currentSelectIndex", "infoButton");
            },
            // A daily offer's sold-out text sits in the panel shown only for an offer no longer for sale.
            [typeof(SkillShopCardItem)] = item => Nest(item, "soldOutPanel", "soldOutMessage"),
            // A card holder's texts and icon sit in the panels it shows and hides by the card's state.
            [typeof(CardHolder)] = holder =>
            {
                // Each group of parts moves under the panel that shows or hides it: level texts
                // under the level panel, the locked text under the PvP-locked panel, the type icon
                // under its root.
                Nest(holder, "levelPanel", "levelText", "amountProgressText");
                Nest(holder, "pvpLockedPanel", "pvpLockedText");
                Nest(holder, "rootCardTypeIcon", "cardTypeIcon");
            },
        };

        // What a component's asset holds beyond its blank fields, made in code.
        private static readonly Dictionary<Type, Action<Component>> Built = new Dictionary<Type, Action<Component>>
        {
            [typeof(MainMenuDialog)] = MainMenuBadgesAndToggles,
            [typeof(InventoryDialog)] = InventoryPresetToggles,
            [typeof(ToggleChangeGraphicQuality)] = QualityToggles,
            [typeof(LootBoxItem)] = LootBoxModel,
            [typeof(ClanBadgeColorCustomization)] = ScrollsItsGroup,
            // Each stat holder of a stats panel shows the stat its field names, and a comparison panel's the change too.
            [typeof(StatsPanel)] = StatTypes,
            [typeof(ComparisonStatsPanel)] = StatTypes,
            // A gear cell's stat holder shows the cell's value against the worn piece's.
            [typeof(EquipmentHolder)] = holder => Placeholders.SetField(Field(holder, "statHolder"), "isEnableChange", true),
            // The buttons the quest tutorial points at hold the spot for the tutorial's arrow.
            [typeof(ReceivedLootBoxDialog)] = dialog => Child((Component)Field(dialog, "openNowButton"), typeof(TaltaTix.Hope.UI.Tutorial.ArrowDummy), "arrowDummy"),
            [typeof(LootBoxRewardDialog)] = dialog => Child((Component)Field(dialog, "doneButton"), typeof(TaltaTix.Hope.UI.Tutorial.ArrowDummy), "arrowDummy"),
            // The tournament MVP's avatar stands in front of the scene's background, which its environment shows.
            [typeof(TournamentEndedMVPRenderer)] = renderer =>
                Placeholders.Fill(((TournamentEndedMVPRenderer)renderer).RenderEnvironment.AddComponent<TournamentEndedMVPResultEnvironment>()),
            // A rank panel's controller steps to the next rank on the bool named after the step ("1to2", "2to1"), across
            // a ladder of ten ranks, and each step's clip calls the panel back at its end.
            [typeof(RankProgressDialogPanelChange)] = panel =>
            {
                // The animator is the panel's own serialized field; every ClipEndEvent goes on the
                // animator's object.
                Animator animator = (Animator)Field(panel, "animator");
                // Ranks 1 to 9 give a step up and a step down each, from 1to2 and 2to1 through
                // 9to10 and 10to9: 18 events in all.
                foreach (int rank in Enumerable.Range(1, 9))
                {
                    foreach (string step in new[] { rank + "to" + (rank + 1), (rank + 1) + "to" + rank })
                    {
                        // Each step calls AnimationFinished on the panel when its state ends, and
                        // is entered on the bool of its name.
                        animator.gameObject.AddComponent<ClipEndEvent>().Init(animator, step, (MonoBehaviour)panel, nameof(RankProgressDialogPanelChange.AnimationFinished), true);
                    }
                }
            },
            [typeof(RewardItem)] = item =>
            {
                // The reward item's show-up and convert clips end with events that call the item back.
                Animator animator = (Animator)Field(item, "rewardItemAnimator");
                // ShowUp and Convert each get a ClipEndEvent calling the item's matching raise
                // method when the state ends; neither is entered on a bool.
                animator.gameObject.AddComponent<ClipEndEvent>().Init(animator, "ShowUp", (MonoBehaviour)item, nameof(RewardItem.RaiseShowUpAnimationFinished));
                animator.gameObject.AddComponent<ClipEndEvent>().Init(animator, "Convert", (MonoBehaviour)item, nameof(RewardItem.RaiseConvertingToCurrencyAnimationFinished));
            },
        };

        // Fields holding a prefab asset of its own (made with its full contents, not as a shallow placeholder).
        private static readonly Dictionary<Type, string[]> OwnPrefabs = new Dictionary<Type, string[]>
        {
            [typeof(TournamentOverview)] = new[] { "registrationContentPrefab", "resultContentPrefab", "startedContentPrefab" },
            [typeof(TournamentRewardDrawer)] = new[] { "rewardItemPrefab" },
            [typeof(TournamentLeaderboard)] = new[] { "rowPrefab" },
            [typeof(TournamentRewards)] = new[] { "rewardRowPrefab" },
            [typeof(TournamentRules)] = new[] { "topicObjectPrefab" },
            [typeof(SummaryResult)] = new[] { "resultRowPrefab" },
            [typeof(SummaryReward)] = new[] { "rowPrefab" },
            [typeof(TournamentFinalResultDialog)] = new[] { "contentPrefab" },
            [typeof(TournamentContributionDialog)] = new[] { "contentPrefab" },
            [typeof(TournamentClanFullRecordDialog)] = new[] { "resultRowPrefab" },
            [typeof(PlayerProfileCurveItem)] = new[] { "prefabClanAndRating", "prefabPlayerData", "prefabCardsTitle", "prefabCards", "prefabStatsTitle", "prefabStatsLine" },
            [typeof(PlayerProfileCurveItemCards)] = new[] { "cardHolderPrefab" },
            [typeof(PlayerProfileEquipment)] = new[] { "equipmentHolderPrefab" },
            [typeof(PVPRankInfoDialog)] = new[] { "infoPanelPrefab" },
            [typeof(PVPRankIconPanel)] = new[] { "pvpRankInfoItemPrefab" },
            [typeof(PVPRankCardRewardContainer)] = new[] { "rewardItemPrefab" },
            [typeof(PVPRankEquipmentRewardContainer)] = new[] { "rewardItemPrefab" },
            [typeof(MatchHistoryDialog)] = new[] { "historyItemPrefab" },
            [typeof(MatchHistoryDetailPopup)] = new[] { "cardHolderPrefab" },
            [typeof(LootBoxRewardDialog)] = new[] { "rewardItemPrefab" },
            [typeof(ShopPromotionRewardPopup)] = new[] { "rewardItemPrefab" },
            [typeof(ShopCardPopup)] = new[] { "cardHolderPrefab" },
            [typeof(WeaponShopPanel)] = new[] { "shopEquipmentItemPrefab", "receivedEquipmentPopupPrefab" },
            [typeof(PromotionShopPanel)] = new[] { "promotionItemPrefab" },
            [typeof(IAPResponseDialog)] = new[] { "shopPromotionRewardPrefab" },
            [typeof(EquipmentOfferContainer)] = new[] { "equipmentItemPrefab" },
            [typeof(ChatMessagesContainer)] = new[] { "infoMessagePrefab", "statusMessagePrefab", "requestMessagePrefab" },
            [typeof(ClanMemberRequestDialog)] = new[] { "clanMemberRequestElementPrefab" },
            [typeof(DonationClaimDialog)] = new[] { "cardDonorElementPrefab" },
            [typeof(EmoteInventoryDialog)] = new[] { "rowPrefab" },
            [typeof(EmoteInventoryRow)] = new[] { "emotePrefab" },
        };

        // Fields holding the prefab asset that rows, items and popups are copied from: own prefabs (no screen shows them),
        // named as their fields, as the copies are.
        private static readonly Dictionary<Type, string[]> Templates = new Dictionary<Type, string[]>
        {
            [typeof(ClansSearchDialog)] = new[] { "clansSearchDialogItemPrefab" },
            [typeof(QuestDialog)] = new[] { "questElementPrefab" },
            [typeof(NewsDialog)] = new[] { "tabItemPrefab", "newsBannerPrefab" },
            [typeof(NewsPopup)] = new[] { "bannerPrefab", "pagingDotPrefab" },
            [typeof(ShopDialog)] = new[] { "confirmationPopupPrefab", "cardPopupPrefab" },
            [typeof(SkillShopPanel)] = new[] { "skillShopCardItem", "shopLootBoxItem" },
            [typeof(SkillShopCardItem)] = new[] { "cardHolderPrefab" },
            [typeof(WeaponShopPanel)] = new[] { "shopLootBoxItemPrefab" },
            [typeof(BankShopPanel)] = new[]
            {
                "receivePopup", "softCurrencyHeaderRow", "hardCurrencyHeaderRow", "rowPrefab", "shopSoftCurrencyItemPrefab", "shopHardCurrencyItemPrefab",
            },
            [typeof(CharacterShopEyeColorHolder)] = new[] { "prefab" },
            [typeof(CharacterShopHairColorHolder)] = new[] { "prefab" },
            [typeof(CharacterShopSkinColorHolder)] = new[] { "prefab" },
            [typeof(IAPResponseDialog)] = new[] { "purchaseErrorPrefab", "shopReceiveCurrencyPrefab" },
            [typeof(CardOfferContainer)] = new[] { "contentRowPrefab", "cardHolderPrefab" },
            [typeof(LootboxAndCurrencyOfferContainer)] = new[] { "contentRowPrefab", "offerItemPrefab" },
            [typeof(OfferEquipmentItem)] = new[] { "perkPrefab" },
            [typeof(LootBoxDialog)] = new[] { "lootBoxItemPrefab" },
            [typeof(LootBoxOpeningDialog)] = new[] { "lootBoxItemPrefab" },
            [typeof(LootBoxRewardDialog)] = new[] { "lootBoxItemPrefab" },
            [typeof(ReceivedLootBoxDialog)] = new[] { "lootBoxItemPrefab" },
            [typeof(LootBoxInfoDialog)] = new[] { "itemPrefab" },
            [typeof(TaltaTix.Hope.UI.BattleFlow.Battle.CardPanel)] = new[] { "cardHolderPrefab" },
            [typeof(CardPresetPanel)] = new[] { "cardHolderPrefab" },
            [typeof(CardsPanel)] = new[] { "cardHolderPrefab" },
            [typeof(LockedCardsPanel)] = new[] { "cardHolderPrefab" },
            [typeof(UndiscoveredCardsPanel)] = new[] { "cardHolderPrefab" },
            [typeof(AllPlayerCardsPanel)] = new[] { "cardHolderPrefab" },
            [typeof(CardInfoDialog)] = new[] { "cardHolderPrefab" },
            [typeof(CardUpgradeDialog)] = new[] { "cardHolderPrefab", "cardSuccessUpgradePopupPrefab" },
            [typeof(InventoryDialog)] = new[] { "equipmentHolderPrefab" },
            [typeof(InventoryDialogPerks)] = new[] { "itemPrefab" },
            [typeof(InventoryDialogPerksItem)] = new[] { "perkItemPrefab" },
            [typeof(EnhanceEquipmentDialogSelection)] = new[] { "equipmentHolderPrefab" },
            [typeof(EquipmentInfoPerkPanel)] = new[] { "perkInfoPrefab" },
            [typeof(LanguageChangeDialog)] = new[] { "languageItemPrefab" },
            [typeof(BackgroundChooseDialog)] = new[] { "itemPrefab" },
            [typeof(CountryChooseDialog)] = new[] { "itemPrefab" },
            [typeof(SocialFriendsListDialog)] = new[] { "itemPrefab" },
            [typeof(ClanBadgeSelectDialog)] = new[] { "clanBadgePrefab" },
            [typeof(ClanBadgeColorCustomization)] = new[] { "prefab" },
            [typeof(ClanQuickMenuPopupManager)] = new[] { "quickMenuPopup" },
            [typeof(QuickMenuPopup)] = new[] { "buttonPrefab" },
            [typeof(PVPRankCardRewardItem)] = new[] { "moreInfoPopupPrefab" },
            [typeof(PVPRankEquipmentRewardItem)] = new[] { "moreInfoPopupPrefab" },
            [typeof(PVPRankCardRewardContainer)] = new[] { "rewardItemRowPrefab" },
            [typeof(PVPRankEquipmentRewardContainer)] = new[] { "rewardItemRowPrefab" },
            [typeof(TournamentInfoDialog)] = new[] { "topicObjectPrefab" },
            [typeof(TournamentTopicItem)] = new[] { "subContentPrefab" },
        };

        // Dialogs whose prefabs nest shared prefabs (card and equipment holders) deeper than the placeholder depth.
        private static readonly HashSet<Type> Nested = new HashSet<Type>
        {
            typeof(InventoryDialog), typeof(CardInventoryDialog), typeof(CardInfoDialog), typeof(CardEquipDialog), typeof(CardUpgradeDialog),
            typeof(EquipmentDialog), typeof(EquipmentInfoDialog), typeof(EnhanceEquipmentDialog), typeof(EmoteInventoryDialog), typeof(CardHolder), typeof(EquipmentHolder),
            typeof(MatchHistoryDialog), typeof(DonationRequestCardSelectionDialog), typeof(DonationClaimDialog),
        };

        /// <summary>
        /// Instance fields of any visibility, for lookups of a single field or of a type's fields.
        /// </summary>
        private const BindingFlags AllFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // What config assets and components hold in their assets: rows per rarity or weapon type, pooled row and item prefabs, colour codes.
        private static readonly Dictionary<Type, Action<Object>> Rows = new Dictionary<Type, Action<Object>>
        {
            [typeof(TextHighlightConfig)] = asset =>
            {
                // Colour codes as the asset holds them, hex without '#'.
                Placeholders.SetField(asset, "positiveHighlightTextColorCode", "7ED957");
                Placeholders.SetField(asset, "negativeHighlightTextColorCode", "F2564B");
            },
            [typeof(CardUIConfig)] = RowPer("cardUIConfigs", "CardRarity", Rarity.Members) + RowPer("cardTypeIcons", "WeaponType", WeaponType.Members),
            [typeof(EquipmentUIConfig)] = RowPer("equipmentUIConfigs", "EquipmentRarity", Rarity.Members),
            [typeof(QuickMenuPopupConfig)] = asset =>
            {
                // One tail config per Alignment member, each holding only its alignment.
                Placeholders.SetField(asset, "dialogtailConfigs", Enum.GetValues(typeof(Alignment)).Cast<Alignment>().Select(a =>
                {
                    DialogTailConfig row = new DialogTailConfig();
                    Placeholders.SetField(row, "alignment", a);
                    return row;
                }).ToArray());
                // One button config per ButtonType member; only the Disabled type is not
                // interactable.
                Placeholders.SetField(asset, "buttonConfigs", Enum.GetValues(typeof(ButtonType)).Cast<ButtonType>().Select(t =>
                {
                    ButtonConfig row = new ButtonConfig();
                    Placeholders.SetField(row, "type", t);
                    Placeholders.SetField(row, "isInteractable", t != ButtonType.Disabled);
                    return row;
                }).ToArray());
            },
            [typeof(InventoryPresetInfoPanel)] = RowPer("presetInfoData", "weaponType", WeaponType.Members),
            [typeof(RankRowUIConfig)] = asset => Placeholders.SetField(asset, "rowRankUIConfig", Enum.GetValues(typeof(RankRowUIConfig.RankingType))
                .Cast<RankRowUIConfig.RankingType>().Select(type => Art(new RankRowUIConfig.RankRowSpriteData { type = type })).ToArray()),
            [typeof(QuestUIConfig)] = asset => Placeholders.SetField(asset, "icons", Enum.GetValues(typeof(QuestIcon)).Cast<QuestIcon>().Select(icon => new QuestUIConfig.Icon
            {
                QuestIcon = icon,
                IconSprites = Enum.GetValues(typeof(QuestLevel)).Cast<QuestLevel>().Select(level => Art(new QuestUIConfig.IconSprite { QuestLevel = level })).ToArray(),
            }).ToArray()),
            [typeof(CardHolderCurveItemController)] = Pooled(typeof(CardHolder)),
            [typeof(CardRenderController)] = target =>
            {
                // The pooled card item is a full CardHolder prefab carrying a CardHolderPoolObject
                // whose cardHolder is the holder on the same object.
                PoolObject item = Pool(typeof(CardHolder), typeof(CardHolderPoolObject));
                Placeholders.SetField(item, "cardHolder", item.GetComponent<CardHolder>());
                Link(target, "itemPrefab", item);
                // Four columns, pooled under the controller's type name, items kept while shown,
                // and a 1000-unit scroll view.
                Placeholders.SetField(target, "columns", 4);
                Placeholders.SetField(target, "poolName", nameof(CardRenderController));
                Placeholders.SetField(target, "poolOption", LongRent());
                ScrollView(target);
            },
            [typeof(EquipmentGridRenderer)] = target =>
            {
                // The equipment pool component type is found by its full name in EquipmentHolder's
                // assembly; should that give null, Pool falls back to a plain PoolObject.
                Link(target, "itemPrefab", Pool(typeof(EquipmentHolder), typeof(EquipmentHolder).Assembly.GetType("TaltaTix.Hope.UI.Common.EquipmentHolderPoolObject")));
                Placeholders.SetField(target, "columns", 4);
                Placeholders.SetField(target, "poolName", nameof(EquipmentGridRenderer));
                Placeholders.SetField(target, "poolOption", LongRent());
                ScrollView(target);
            },
        };

        /// <summary>
        /// Shared by every Create call for the life of the process: HashSet.Add returns false for
        /// an asset already in it, so each config asset is filled once even when many prefabs hold
        /// it.
        /// </summary>
        private static readonly HashSet<Object> Filled = new HashSet<Object>();

        // An array field with one row per key (the row's key field is a Serializable* holder of the key).
        private static Action<Object> RowPer(string field, string keyField, IEnumerable<TAStringEnum> keys)
        {
            // The rows are made each time the action runs on a target, not when RowPer is called.
            // CardUIConfig's entry joins two of these actions with +, so one call fills both of
            // its arrays, the rarity rows first.
            return target =>
            {
                // The row type is the element type of the target's array field, and the key field
                // is looked up on it by name.
                Type element = FieldOf(target, field).FieldType.GetElementType();
                FieldInfo key = element.GetField(keyField, AllFields);
                // keys is counted here and enumerated again below, so N members give an array of N
                // rows, indexes 0 to N − 1 in member order.
                Array rows = Array.CreateInstance(element, keys.Count());
                int i = 0;
                foreach (TAStringEnum member in keys)
                {
                    // true lets a row type with a non-public parameterless constructor be created.
                    object row = Activator.CreateInstance(element, true);
                    // The key field's type is built from the member itself, so it needs a
                    // constructor taking that member.
                    key.SetValue(row, Activator.CreateInstance(key.FieldType, member));
                    // Each row is filled after its key is set, so the key stays and its art fields
                    // get blanks.
                    Placeholders.Fill(row);
                    rows.SetValue(row, i++);
                }
                Placeholders.SetField(target, field, rows);
            };
        }

        // A curve item controller's pooled row (a horizontal layout group) and item prefabs, four items a row.
        private static Action<Object> Pooled(Type item)
        {
            // Rows are pooled HorizontalLayoutGroup objects and items pooled full prefabs of the
            // item type; four items a row, pooled under the target's type name.
            return target =>
            {
                Link(target, "rowPrefab", Pool(typeof(HorizontalLayoutGroup)));
                Link(target, "itemPrefab", Pool(item));
                Placeholders.SetField(target, "itemPerRow", 4);
                Placeholders.SetField(target, "poolName", target.GetType().Name);
                Placeholders.SetField(target, "poolOption", LongRent());
            };
        }

        // A config row with its blank art.
        private static T Art<T>(T row)
        {
            // Boxed first so that when T is a struct, Fill changes the boxed copy, which is then
            // unboxed and returned; for a class it is the same object throughout.
            object filled = row;
            Placeholders.Fill(filled);
            return (T)filled;
        }

        // A list's items stay rented while the list shows them.
        private static PoolOptions LongRent()
        {
            // A new PoolOptions on each call, at most 64 pooled items and not force-returned, so
            // no two components share one options object.
            return new PoolOptions { MaximumSize = 64, ForceReturn = false };
        }

        private static PoolObject Pool(Type type, Type pool = null)
        {
            // The pooled item is a full prefab of the type from Create with the pool component
            // added to its root; PoolObject itself when no pool type is given.
            return (PoolObject)Create(type).gameObject.AddComponent(pool ?? typeof(PoolObject));
        }

        /// <summary>
        /// Makes the prefab and returns its root component; each recursive call for an own prefab,
        /// template, placed prefab or tab content runs this whole sequence on its own prefab.
        /// </summary>
        public static Component Create(Type type)
        {
            // Engine gives a prefab object with a component of the type; every step below adds to
            // that object.
            Component prefab = Engine.CreatePrefab(type);
            if (Contents.TryGetValue(type, out Type[] contents))
            {
                foreach (Type content in contents)
                {
                    // The child's name is the type's name with a lowercase first letter:
                    // DebugInfoBottomPanel gives debugInfoBottomPanel.
                    Child(prefab, content, char.ToLowerInvariant(content.Name[0]) + content.Name.Substring(1));
                }
            }
            if (Concrete.TryGetValue(type, out (string Field, Type Concrete)[] concrete))
            {
                foreach ((string field, Type held) in concrete)
                {
                    // The concrete child goes into the abstract-typed field before any fill pass
                    // runs.
                    Placeholders.SetField(prefab, field, Child(prefab, held, field));
                }
            }
            // Without includeInactive, only components on active objects are visited here; the
            // last pass below takes inactive ones too. The list is taken once, so children that
            // Built or Child add in this loop are not visited by it.
            foreach (Component owner in prefab.GetComponentsInChildren<Component>())
            {
                if (owner == null)
                {
                    continue;
                }
                // Built runs first for each component, before its own prefabs, templates, placed
                // prefabs and values.
                if (Built.TryGetValue(owner.GetType(), out Action<Component> build))
                {
                    build(owner);
                }
                foreach (string name in OwnPrefabs.TryGetValue(owner.GetType(), out string[] names) ? names : new string[0])
                {
                    // Each own prefab is a full recursive Create of the field's declared type;
                    // Link swaps out the blank the field held.
                    Link(owner, name, Create(FieldOf(owner, name).FieldType));
                }
                foreach (string name in Templates.TryGetValue(owner.GetType(), out string[] templates) ? templates : new string[0])
                {
                    // A row's template (a RectTransform or GameObject field) is a plain object.
                    Type held = FieldOf(owner, name).FieldType;
                    // A GameObject-typed template is made as a bare RectTransform object; any
                    // other type gets a full prefab of that type.
                    Component template = Create(held == typeof(GameObject) ? typeof(RectTransform) : held);
                    // Named exactly as its field, e.g. questElementPrefab.
                    template.name = name;
                    Link(owner, name, template);
                }
                if (Placed.TryGetValue(owner.GetType(), out (string Field, Type Holds)[] placed))
                {
                    foreach ((string field, Type holds) in placed)
                    {
                        // An empty placeholder field makes the whole owner get filled first, so
                        // that Field returns an object to link into.
                        if (Field(owner, field) == null)
                        {
                            Placeholders.Fill(owner);
                        }
                        // The placeholder's own prefab field receives a fresh prefab of the held
                        // type, e.g. a TopBar for a dialog's topBarPlaceholder.
                        Link(Field(owner, field), "prefab", Create(holds));
                    }
                }
                // Only a toggle with no target graphic gets one, so an existing graphic stays.
                if (owner is TaltaTix.UI.TAToggle toggle && toggle.targetGraphic == null)
                {
                    // A tab toggle's asset gives it a highlight image of its own.
                    GameObject highlight = new GameObject("highlight");
                    highlight.transform.SetParent(toggle.transform, false);
                    toggle.targetGraphic = highlight.AddComponent<Image>();
                }
                if (Values.TryGetValue(owner.GetType(), out (string Field, object Value)[] values))
                {
                    foreach ((string field, object value) in values)
                    {
                        // Each value is written after Built, own prefabs, templates and placed
                        // prefabs for the same component.
                        Placeholders.SetField(owner, field, value);
                    }
                }
                // The extra component is added only when the object has none of that type.
                if (Carries.TryGetValue(owner.GetType(), out Type carried) && owner.gameObject.GetComponent(carried) == null)
                {
                    owner.gameObject.AddComponent(carried);
                }
            }
            // Keyed on the root type only, so it runs once, after every component above has been
            // handled.
            if (Wiring.TryGetValue(type, out Action<Component> wire))
            {
                wire(prefab);
            }
            // Links first, then one level deeper, so that the deeper blanks link to their holders too.
            for (int pass = Nested.Contains(type) ? 3 : 0; ; pass--)
            {
                // Components are listed afresh each round so blanks from the previous Fill are
                // linked too. A Nested type starts at pass 3: Complete runs four times with three
                // single-level fills between; any other type gets one Complete and no fill.
                Component[] components = prefab.GetComponentsInChildren<Component>();
                foreach (Component component in components)
                {
                    // Link mode: only empty or blank references are pointed at ancestors.
                    Complete(component, false);
                }
                if (pass == 0)
                {
                    break;
                }
                foreach (Component component in components)
                {
                    // Filling one level deep adds the next layer of blanks, which the next round's
                    // Complete may replace with an ancestor.
                    Placeholders.Fill(component, 1);
                }
            }
            // This last pass includes inactive objects, so hidden panels also get their config
            // rows, sounds and Rows entries.
            foreach (Component component in prefab.GetComponentsInChildren<Component>(true))
            {
                // Asset mode: each ScriptableObject of a Rows type held in a serialized field is
                // filled, once per asset.
                Complete(component, true);
                Sounds(component);
                // Rows entries keyed on a component type run on the component itself, after its
                // references are complete.
                if (Rows.TryGetValue(component.GetType(), out Action<Object> fill))
                {
                    fill(component);
                }
            }
            // The root component of the finished prefab.
            return prefab;
        }

        // The assets' sound references: a button names none (its click plays its target sound), a modal dialog its
        // opening and closing sounds.
        internal static void Sounds(Component component)
        {
            // Called for every component in Create's last pass, inactive ones included.
            if (component is HopeButton)
            {
                // A null general click sound leaves the button with no click sound of its own.
                Placeholders.SetField(component, "generalClickSound", null);
            }
            if (component is CommonModalDialog)
            {
                // Both sounds are loaded from Resources by the paths of the popup sound IDs.
                Placeholders.SetField(component, "defaultOpenSound", Resources.Load<SoundReference>(SoundIDs.PopupOpen.Path));
                Placeholders.SetField(component, "defaultCloseSound", Resources.Load<SoundReference>(SoundIDs.PopupClose.Path));
            }
        }

        // A dialog whose connect button links the signed-in Facebook account to the player.
        private static void LinksOnConnect(Component dialog)
        {
            // true also reaches a connect button on an inactive object.
            Placeholders.SetField(dialog.GetComponentInChildren<SocialConnectButton>(true), "autoLinkAccount", true);
        }

        // The hub's badges, each on its button (a count up to 99, then "99+"), listed in the notification controller;
        // and one preset tab per weapon type in the preset toggles panel, in one toggle group.
        private static void MainMenuBadgesAndToggles(Component dialog)
        {
            (string Button, Type Badge)[] badges =
            {
                ("questButton", typeof(QuestUINotification)), ("shopButton", typeof(ShopUINotification)),
                ("lootBoxButton", typeof(LootBoxUINotification)), ("dailyRewardsButton", typeof(DailyRewardsUINotification)),
                ("achievementButton", typeof(AchievementUINotification)), ("newsButton", typeof(NewsUINotification)),
                ("clanButton", typeof(ClanUINotification)), ("inventoryButton", typeof(InventoryUINotification)),
            };
            // The badges are gathered in table order and handed to the controller as one list.
            List<BaseUINotification> notifications = new List<BaseUINotification>();
            foreach ((string button, Type badge) in badges)
            {
                // Transform.Find with a plain name looks only at the dialog's direct children; the
                // badge child's name is its type's name with a lowercase first letter, e.g.
                // questUINotification.
                BaseUINotification notification = (BaseUINotification)Child(dialog.transform.Find(button), badge, char.ToLowerInvariant(badge.Name[0]) + badge.Name.Substring(1));
                // With these values a count of 120 shows as 99+.
                Placeholders.SetField(notification, "maxCount", 99);
                Placeholders.SetField(notification, "maxCountDisplayText", "99+");
                // The number text moves under the badge's icon.
                Nest(notification, "icon", "numText");
                notifications.Add(notification);
            }
            // The controller is found on the direct child named notificationController.
            Component controller = dialog.transform.Find("notificationController").GetComponent<UINotificationController>();
            Placeholders.SetField(controller, "notifications", notifications);

            // The preset tabs are made here and returned so they can get arrow spots below.
            TabPresetWeaponTypeToggle[] toggles = PresetTypeToggles(dialog.transform.Find("presetTypeTogglesPanel"));

            // The buttons the feature tutorials point at hold the spot for the tutorial's arrow.
            foreach (Component target in toggles.Concat(new[] { "inventoryButton", "clanButton", "tournamentButton" }.Select(b => (Component)dialog.transform.Find(b))))
            {
                // Six arrow spots in all: the three preset toggles and the inventory, clan and
                // tournament buttons.
                Child(target, typeof(TaltaTix.Hope.UI.Tutorial.ArrowDummy), "arrowDummy");
            }
        }

        // One preset tab per weapon type in the preset toggles panel, in one toggle group.
        private static TabPresetWeaponTypeToggle[] PresetTypeToggles(Transform panel)
        {
            // The toggle group goes on the panel object itself, above the toggles.
            ToggleGroup group = panel.gameObject.AddComponent<ToggleGroup>();
            // Three weapon types in this order; each one's index becomes its toggle's buttonIndex:
            // LongSword 0, SwordAndShield 1, GreatWeapon 2.
            WeaponType[] types = { WeaponType.LongSword, WeaponType.SwordAndShield, WeaponType.GreatWeapon };
            TabPresetWeaponTypeToggle[] toggles = new TabPresetWeaponTypeToggle[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                // The name is the type's short name with a lowercase first letter plus
                // PresetToggle.
                string name = char.ToLowerInvariant(types[i].Shorten[0]) + types[i].Shorten.Substring(1) + "PresetToggle";
                toggles[i] = (TabPresetWeaponTypeToggle)Child(panel, typeof(TabPresetWeaponTypeToggle), name);
                // The weapon type is stored in its serializable form through the conversion cast.
                Placeholders.SetField(toggles[i], "weaponType", (SerializableWeaponType)types[i]);
                Placeholders.SetField(toggles[i], "buttonIndex", i);
                // The group is set after Child returns, so after the toggle has been filled and
                // activated.
                toggles[i].group = group;
            }
            // The panel's component on the same object receives the three toggles in order.
            Placeholders.SetField(panel.GetComponent<PresetWeaponTypeTogglesPanel>(), "presetTypeToggles", toggles);
            return toggles;
        }

        // The inventory's weapon-type tabs as the hub's, and one toggle per preset of the weapon type (three each), in one toggle group.
        private static void InventoryPresetToggles(Component dialog)
        {
            // The inventory's weapon-type tabs are made exactly as the hub's.
            PresetTypeToggles(dialog.transform.Find("presetTypeTogglesPanel"));
            // The preset toggles' group goes on the equipment presets panel's object, and the
            // toggles become its children.
            ToggleGroup group = ((Component)Field(dialog, "panelEquipmentPresets")).gameObject.AddComponent<ToggleGroup>();
            // sequence runs 1 to 3, giving preset1Toggle to preset3Toggle with sequenceID 1 to 3;
            // the setup sets ID and group before Fill and activation.
            Placeholders.SetField(dialog, "presetToggles", Enumerable.Range(1, 3).Select(sequence => (PresetToggle)Child(group, typeof(PresetToggle), "preset" + sequence + "Toggle", toggle =>
            {
                Placeholders.SetField(toggle, "sequenceID", sequence);
                ((Toggle)toggle).group = group;
            })).ToArray());
        }

        private static void StatTypes(Component panel)
        {
            // Health, attack and defence holders, each told the stat it shows.
            foreach ((string field, EquipmentStatType type) in new[] { ("hpStat", EquipmentStatType.Health), ("atkStat", EquipmentStatType.Atk), ("defStat", EquipmentStatType.Def) })
            {
                object holder = Field(panel, field);
                Placeholders.SetField(holder, "statType", type);
                // Only a ComparisonStatsPanel's holders show the change; a StatsPanel's get false.
                Placeholders.SetField(holder, "isEnableChange", panel is ComparisonStatsPanel);
            }
        }

        // One toggle per quality level (the dialog switches the others off itself).
        private static void QualityToggles(Component owner)
        {
            // The element type comes from the field's array type, as the settings type is not
            // named here.
            FieldInfo field = FieldOf(owner, "graphicQualitySettings");
            GraphicSettings[] levels = (GraphicSettings[])Enum.GetValues(typeof(GraphicSettings));
            // One setting per GraphicSettings member, in enum order.
            Array settings = Array.CreateInstance(field.FieldType.GetElementType(), levels.Length);
            for (int i = 0; i < levels.Length; i++)
            {
                // Each toggle's name is the member's name with a lowercase first letter plus
                // QualityToggle.
                Toggle toggle = (Toggle)Child(owner, typeof(Toggle), char.ToLowerInvariant(levels[i].ToString()[0]) + levels[i].ToString().Substring(1) + "QualityToggle");
                // For a struct element, GetValue gives a boxed default copy; its fields are set on
                // that box and SetValue stores it back, which is why both calls are needed.
                object setting = settings.GetValue(i);
                Placeholders.SetField(setting, "GraphicSetting", levels[i]);
                Placeholders.SetField(setting, "Toggle", toggle);
                settings.SetValue(setting, i);
            }
            // The whole array replaces the field at once.
            field.SetValue(owner, settings);
        }

        // One slot tab per equipment slot type, in one toggle group.
        private static void EquipmentTabs(Component dialog)
        {
            // The group is a child of its own, tabGroup, under the dialog.
            ToggleGroup group = (ToggleGroup)Child(dialog, typeof(ToggleGroup), "tabGroup");
            Placeholders.SetField(dialog, "equipmentTabToggles", Enum.GetValues(typeof(EquipmentSlotType)).Cast<EquipmentSlotType>().Select(slot =>
            {
                // Tab names are the slot type's name with a lowercase first letter plus Tab.
                Component tab = Child(dialog, typeof(EquipmentTabToggle), char.ToLowerInvariant(slot.ToString()[0]) + slot.ToString().Substring(1) + "Tab");
                Placeholders.SetField(tab, "slotType", slot);
                ((Toggle)tab).group = group;
                return (EquipmentTabToggle)tab;
            }).ToArray());
        }

        // A part of the prefab: its references set before the blanks fill the rest, and woken once complete.
        private static Component Child(Component parent, Type type, string name, Action<Component> setup = null)
        {
            // Created inactive, so Unity does not wake the component until setup and Fill are
            // done; activating at the end lets its Awake see every reference in place.
            GameObject child = new GameObject(name);
            // A RectTransform before parenting makes the child a UI object.
            child.AddComponent<RectTransform>();
            child.SetActive(false);
            // false keeps the child's local layout instead of its world position.
            child.transform.SetParent(parent.transform, false);
            Component component = child.AddComponent(type);
            // Setup runs before Fill, so the values it sets are kept and blanks take only the
            // rest.
            setup?.Invoke(component);
            Placeholders.Fill(component);
            child.SetActive(true);
            return component;
        }

        // Past the placeholder depth a child's reference to the component that holds it stays null: in the asset it
        // is that ancestor (a card holder's progress bar names its card holder). Config assets get their per-rarity rows.
        private static void Complete(Component component, bool assets)
        {
            if (component == null)
            {
                return;
            }
            // Walks from the component's own type through its base types, stopping before
            // MonoBehaviour, taking each type's declared fields so private fields of base classes
            // are seen.
            for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only serialized fields count: public ones or those marked SerializeField.
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    // Read as a UnityEngine.Object, so a destroyed object compares equal to null
                    // below and a value of another kind becomes null.
                    Object value = field.GetValue(component) as Object;
                    // Asset mode: a ScriptableObject of a Rows type is filled only if Filled.Add
                    // succeeds, i.e. the first time it is met.
                    if (assets && value is ScriptableObject asset && Rows.TryGetValue(asset.GetType(), out Action<Object> fill) && Filled.Add(asset))
                    {
                        fill(asset);
                    }
                    // A blank made for it below the component gives way to the holder.
                    Component blank = value is Component made && made.transform.parent == component.transform ? made : null;
                    // Link mode, for a MonoBehaviour-typed field that is empty or holds a blank
                    // child of this component: the search starts at the parent and climbs, so the
                    // component's own object is never checked.
                    for (Transform parent = component.transform.parent; !assets && (value == null || blank != null) && typeof(MonoBehaviour).IsAssignableFrom(field.FieldType) && parent != null; parent = parent.parent)
                    {
                        // The first ancestor with a component of the field's type becomes the
                        // value, e.g. a progress bar's cardHolder becomes the CardHolder above it.
                        Component holder = parent.gameObject.GetComponent(field.FieldType);
                        if (holder != null)
                        {
                            field.SetValue(component, holder);
                            if (blank != null)
                            {
                                // The blank that gave way is destroyed with its object.
                                Object.DestroyImmediate(blank.gameObject);
                            }
                            // Only the nearest matching ancestor is used.
                            break;
                        }
                    }
                }
            }
        }

        // A serialized reference that the asset points at another part of the same prefab: the blank placeholder goes.
        // A GameObject field holds the part's object.
        internal static void Link(object owner, string field, Component part)
        {
            // Found through the base types, so inherited private fields work too.
            FieldInfo info = FieldOf(owner, field);
            // A GameObject field stores the part's object; any other field stores the component
            // itself.
            UnityEngine.Object value = info.FieldType == typeof(GameObject) ? (UnityEngine.Object)part.gameObject : part;
            // The old value is destroyed only if it is a live object other than the new one, so
            // linking the same part again keeps it; a component's whole object goes with it.
            if (info.GetValue(owner) is UnityEngine.Object blank && blank != null && blank != value)
            {
                UnityEngine.Object.DestroyImmediate(blank is Component component ? component.gameObject : blank);
            }
            info.SetValue(owner, value);
        }

        internal static FieldInfo FieldOf(object owner, string field)
        {
            // Searches the type and then each base type, declared fields only at each level, and
            // returns the first match, so a derived field hides a base field of the same name.
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info;
                }
            }
            // A missing field throws, naming the runtime type and the field.
            throw new ArgumentException(owner.GetType().Name + " has no field " + field);
        }

        // The list's row renderer draws into the dialog's panel, whose rows are LeaderboardItemUI; one toggle per tab
        // (PvP, Tournament) and per data type (Player, Clan), the tabs in one toggle group and the data types in another.
        private static void LeaderboardParts(Component dialog)
        {
            // The panel and its renderer are wired first, exactly as for the friends list.
            LeaderboardPanelParts(dialog);
            List<LeaderboardBaseToggle> toggles = new List<LeaderboardBaseToggle>();
            // Tabs and data types sit in two separate groups, so one of each can be on at a time.
            ToggleGroup tabGroup = (ToggleGroup)Child(dialog, typeof(ToggleGroup), "tabGroup");
            foreach (LeaderboardTabType tab in Enum.GetValues(typeof(LeaderboardTabType)))
            {
                // Names are the lowercased member name plus Tab, e.g. a PvP member gives pvpTab.
                toggles.Add(Toggle<TabTypeToggle>(dialog, tab.ToString().ToLowerInvariant() + "Tab", "tabType", tab, tabGroup));
            }
            ToggleGroup dataGroup = (ToggleGroup)Child(dialog, typeof(ToggleGroup), "dataGroup");
            foreach (LeaderboardDataType data in Enum.GetValues(typeof(LeaderboardDataType)))
            {
                // Data toggles take the suffix Toggle, e.g. a Player member gives playerToggle.
                toggles.Add(Toggle<DataTypeToggle>(dialog, data.ToString().ToLowerInvariant() + "Toggle", "dataType", data, dataGroup));
            }
            // Both kinds go into tabToggles as one array, tab toggles first.
            FieldOf(dialog, "tabToggles").SetValue(dialog, toggles.ToArray());
        }

        // The profile's curve of panels: one pooled row (a HorizontalLayoutGroup) per panel, each panel made from the
        // item's own prefabs.
        private static void ProfileParts(Component dialog)
        {
            // Found with inactive children included.
            PlayerProfileCurveItemController controller = dialog.GetComponentInChildren<PlayerProfileCurveItemController>(true);
            // The row is a plain pool object given a HorizontalLayoutGroup.
            Component row = Engine.CreatePrefab(typeof(PoolObject));
            row.gameObject.AddComponent<HorizontalLayoutGroup>();
            Link(controller, "rowPrefab", row);
            // The item is a full PlayerProfileCurveItem prefab, which gets its six own prefabs
            // from the OwnPrefabs table.
            Component item = Create(typeof(PlayerProfileCurveItem));
            Link(controller, "itemPrefab", item);
            // The controller bends along the dialog's own curve controller.
            Link(controller, "curveController", (Component)Field(dialog, "curveController"));
            Placeholders.SetField(controller, "poolName", "profile_curve");
            // Pooled as profile_curve, at most 32 items, not force-returned.
            Placeholders.SetField(controller, "poolOption", new PoolOptions { MaximumSize = 32, ForceReturn = false });
        }

        private static void LeaderboardPanelParts(Component dialog)
        {
            // The panel and its render controller are found among the dialog's children, inactive
            // ones included, and the renderer is pointed at the panel.
            LeaderboardPanel panel = dialog.GetComponentInChildren<LeaderboardPanel>(true);
            LeaderboardRenderController renderer = panel.GetComponentInChildren<LeaderboardRenderController>(true);
            Link(renderer, "leaderboardPanel", panel);
            // The row prefab is made by LeaderboardRow.
            Link(panel, "itemPrefab", LeaderboardRow());
            Placeholders.SetField(panel, "poolOption", LongRent());
            // The renderer's scroll view takes the reference-screen size.
            InView(renderer);
        }

        // The row's fields under its playerContent or clanContent, as the class's headers group them.
        private static Component LeaderboardRow()
        {
            // A full prefab first; its parts are then regrouped.
            Component row = Create(typeof(LeaderboardItemUI));
            Transform content = null;
            // Goes through the class's own fields; a field marked with Header starts a group, and
            // its part becomes the container for the following fields' parts.
            foreach (FieldInfo field in typeof(LeaderboardItemUI).GetFields(AllFields | BindingFlags.DeclaredOnly))
            {
                // TransformOf gives null for values that are neither component nor GameObject;
                // those are skipped.
                Transform part = TransformOf(field.GetValue(row));
                if (field.IsDefined(typeof(HeaderAttribute)))
                {
                    content = part;
                }
                else if (content != null && part != null)
                {
                    // Parts that come before the first header keep their place.
                    part.SetParent(content, false);
                }
            }
            return row;
        }

        // A row renderer's scroll view as big as the reference screen, so that rows are in view.
        private static void InView(Component renderer)
        {
            ((RectTransform)((Component)FieldOf(renderer, "scrollRect").GetValue(renderer)).transform).sizeDelta = new Vector2(1920f, 1080f);
        }

        private static T Toggle<T>(Component dialog, string name, string field, object value, ToggleGroup group) where T : LeaderboardBaseToggle
        {
            // The toggle gets its dialog, the tab or data value in the named field and its group
            // in setup, before Fill and activation.
            return (T)Child(dialog, typeof(T), name, toggle =>
            {
                Placeholders.SetField(toggle, "dialog", dialog);
                Placeholders.SetField(toggle, field, value);
                ((T)toggle).group = group;
            });
        }

        // The component that a part of it (in the field holder) refers back to.
        private static void Refer(Component owner, string holder, string field)
        {
            // The holder is read from the owner; its named field is then pointed back at the
            // owner.
            object part = Field(owner, holder);
            FieldInfo reference = FieldOf(part, field);
            // A live blank previously in the field is destroyed with its object before the owner
            // is stored.
            if (reference.GetValue(part) is Component blank && blank != null)
            {
                UnityEngine.Object.DestroyImmediate(blank.gameObject);
            }
            reference.SetValue(part, owner);
        }

        // The dialog's tabs, and the banner's RemoteSprite drawing into the dialog's background image.
        private static void TournamentTabs(Component dialog)
        {
            // Five tabs, each with a toggle named like overviewTab and a full prefab of its
            // content type.
            Tabs(dialog, "tabData", "Tab", "tabType", new (object, Type)[]
            {
                (TournamentTabType.Overview, typeof(TournamentOverview)), (TournamentTabType.Rewards, typeof(TournamentRewards)),
                (TournamentTabType.Rules, typeof(TournamentRules)), (TournamentTabType.Summary, typeof(TournamentSummary)),
                (TournamentTabType.Leaderboard, typeof(TournamentLeaderboard)),
            });
            // The remote sprite's target is the dialog's background image.
            object banner = Field(dialog, "backgroundRemoteSprite");
            Placeholders.SetField(banner, "target", Field(dialog, "backgroundImage"));
        }

        // A serialized array of tab entries (tab, toggle, content prefab, in that field order): per tab a toggle child
        // named after it that knows its tab (in its field toggleTab), and the prefab of the tab's content; the toggles in one group.
        private static void Tabs(Component owner, string array, string suffix, string toggleTab, (object Tab, Type Content)[] tabs)
        {
            // The group is a child named from the suffix: Tab gives tabGroup, SubTab gives
            // subTabGroup.
            ToggleGroup group = (ToggleGroup)Child(owner, typeof(ToggleGroup), char.ToLowerInvariant(suffix[0]) + suffix.Substring(1) + "Group");
            FieldInfo field = FieldOf(owner, array);
            Type entry = field.FieldType.GetElementType();
            // The entry type's public fields, taken by position: tab value, toggle, content
            // prefab.
            FieldInfo[] parts = entry.GetFields();
            Array entries = Array.CreateInstance(entry, tabs.Length);
            for (int i = 0; i < tabs.Length; i++)
            {
                string name = tabs[i].Tab.ToString();
                // The toggle's type is the entry's second field type; its name is the tab's name
                // with a lowercase first letter plus the suffix, e.g. overviewTab.
                Component toggle = Child(owner, parts[1].FieldType, char.ToLowerInvariant(name[0]) + name.Substring(1) + suffix,
                    part =>
                    {
                        // The setup runs inside Child before the loop moves on, so it sees the
                        // current i.
                        Placeholders.SetField(part, toggleTab, tabs[i].Tab);
                        ((Toggle)part).group = group;
                    });
                // true allows entry types whose parameterless constructor is not public.
                object tab = Activator.CreateInstance(entry, true);
                parts[0].SetValue(tab, tabs[i].Tab);
                parts[1].SetValue(tab, toggle);
                // Create runs the content type's own tables and Wiring, so TournamentSummary,
                // itself a tab's content, makes its sub-tabs here.
                parts[2].SetValue(tab, Create(tabs[i].Content));
                entries.SetValue(tab, i);
            }
            // The whole array replaces the field at once.
            field.SetValue(owner, entries);
        }

        private static void ClanTabs(Component dialog)
        {
            // The member tab: its display-type button is filled and its row prefab is made from
            // ClanMemberUIElement, with every quick-menu button in it filled.
            ClanMemberTab members = dialog.GetComponentInChildren<ClanMemberTab>(true);
            Placeholders.Fill(Field(members, "displayTypeButton"));
            Component row = Create(typeof(ClanMemberUIElement));
            foreach (QuickMenuButton button in row.GetComponentsInChildren<QuickMenuButton>())
            {
                Placeholders.Fill(button);
            }
            Placeholders.SetField(members, "itemPrefab", row);
            // The render controller is told its tab before it is filled, so the fill leaves that
            // reference.
            Placeholders.SetField(Field(members, "renderController"), "clanMemberTab", members);
            Placeholders.Fill(Field(members, "renderController"));
            // Rows are 100 units high, kept while shown, in a 1000-unit scroll view.
            Placeholders.SetField(members, "contentHeight", 100f);
            Placeholders.SetField(members, "poolOption", LongRent());
            ScrollView(Field(members, "renderController"));
            CardDonationTab donations = dialog.GetComponentInChildren<CardDonationTab>(true);
            // The donation tab's player request element is filled before its parts are grouped
            // into panels.
            object request = Field(donations, "playerDonationRequestElement");
            Placeholders.Fill(request);
            // The request button and its text sit in the element's request-available panel, the waiting texts in its request-not-available panel,
            // the request's card, texts and button in its request-in-progress panel.
            Child(((GameObject)Field(request, "requestAvailablePanel")).transform, typeof(DonationRequestButton), "donationRequestButton");
            // The available text moves under the available panel, the waiting texts under the
            // not-available panel, and the in-progress fields under the in-progress panel.
            Nest(request, "requestAvailablePanel", "requestAvailableText");
            Nest(request, "requestNotAvailablePanel", "waitingInfoText", "waitingTimerText");
            Nest(request, "requestInProgressPanel", "mainButton", "progressBar", "playerNameText", "playerRoleText", "cardNameText", "cardOwnedAmountText",
                "cardReceivedAmountText", "expiringTimeText", "prefabPlaceholder");
            // Other members' request rows come from a full prefab of their own element type.
            Link(donations, "clanMemberDonationRequestElementPrefab", Create(typeof(ClanMemberDonationRequestElement)));
            // As with the members, the render controller knows its tab before being filled; rows
            // are 100 high.
            Placeholders.SetField(Field(donations, "donationRequestRenderController"), "cardDonationTab", donations);
            Placeholders.Fill(Field(donations, "donationRequestRenderController"));
            Placeholders.SetField(donations, "clanMemberElementHeight", 100f);
            Placeholders.SetField(donations, "poolOptions", LongRent());
            ScrollView(Field(donations, "donationRequestRenderController"));
            // The sparring panel's request button sits in its request-available panel, the rest in its in-progress panel.
            object sparring = Field(dialog, "friendlyMatchPanel");
            // The sparring panel's button and fields move under its two panels the same way.
            Nest(sparring, "requestAvailablePanel", "requestButton");
            Nest(sparring, "requestInProgressPanel", "battleButton", "cancelButton", "playerNameText", "waitingInfoText", "waitingTimerText", "progressBar");
            ChatMessagesContainer chat = dialog.GetComponentInChildren<ChatMessagesContainer>(true);
            // The chat's viewport is 1000 high and each message prefab 60, room for 16 whole
            // messages.
            Placeholders.SetField(chat, "poolOptions", LongRent());
            ((RectTransform)Field(chat, "viewport")).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1000f);
            // All three message prefabs get the same 60-unit height.
            foreach (string item in new[] { "infoMessagePrefab", "statusMessagePrefab", "requestMessagePrefab" })
            {
                ((RectTransform)((Component)Field(chat, item)).transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60f);
            }
        }

        // Parts (the owner's component fields) that its asset nests in one of its panels (a GameObject or component field).
        private static void Nest(object owner, string panel, params string[] parts)
        {
            // The holder is the panel's transform whether the panel field holds a component or a
            // GameObject.
            Transform holder = TransformOf(Field(owner, panel));
            foreach (string part in parts)
            {
                ((Component)Field(owner, part)).transform.SetParent(holder, false);
            }
        }

        // The transform of a field's value, a component or a GameObject (null for anything else).
        private static Transform TransformOf(object value)
        {
            // A Component is tried first, then a GameObject; anything else gives null.
            return (value as Component)?.transform ?? (value as GameObject)?.transform;
        }

        // A list's scroll view has the height its asset gives it, room for a screenful of rows.
        private static void ScrollView(object renderer)
        {
            // The renderer's scrollRect field is cast to ScrollRect and its own transform resized.
            ScrollRect view = (ScrollRect)Field(renderer, "scrollRect");
            ((RectTransform)view.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1000f);
        }

        internal static object Field(object owner, string name)
        {
            // Throws through FieldOf when the owner has no such field.
            return FieldOf(owner, name).GetValue(owner);
        }
    
        // The shop's tabs: per panel type a toggle in the tab group and the panel's own prefab.
        private static void ShopParts(Component dialog)
        {
            // The dialog's tabPanel field is the toggle group the tab toggles go under.
            ToggleGroup group = (ToggleGroup)FieldOf(dialog, "tabPanel").GetValue(dialog);
            // The panel entry type is read from the panelsData array's element type.
            Type entry = FieldOf(dialog, "panelsData").FieldType.GetElementType();
            (ShopPanelType Type, Type Panel)[] tabs =
            {
                (ShopPanelType.Promotion, typeof(PromotionShopPanel)), (ShopPanelType.Skill, typeof(SkillShopPanel)),
                (ShopPanelType.Weapon, typeof(WeaponShopPanel)), (ShopPanelType.Bank, typeof(BankShopPanel)),
                (ShopPanelType.Emotes, typeof(EmoteShopPanel)), (ShopPanelType.Character, typeof(CharacterShopPanel)),
            };
            // Six entries, one per shop panel type, in the order listed.
            Array panels = Array.CreateInstance(entry, tabs.Length);
            for (int i = 0; i < tabs.Length; i++)
            {
                // Toggle names are the lowercased panel type plus Tab, e.g. promotionTab; the
                // setup runs inside Child while i is current.
                ShopTabToggle toggle = (ShopTabToggle)Child(group, typeof(ShopTabToggle), tabs[i].Type.ToString().ToLowerInvariant() + "Tab", part =>
                {
                    Placeholders.SetField(part, "type", tabs[i].Type);
                    ((ShopTabToggle)part).group = group;
                });
                object panel = Activator.CreateInstance(entry, true);
                // Entry fields are looked up by name without flags, so they must be public
                // instance fields.
                entry.GetField("type").SetValue(panel, tabs[i].Type);
                entry.GetField("toggle").SetValue(panel, toggle);
                // Each panel is a full Create, which runs that panel type's own Wiring (BankParts,
                // CharacterParts, the emote panel's curve) and table entries.
                entry.GetField("panelPrefab").SetValue(panel, Create(tabs[i].Panel));
                panels.SetValue(panel, i);
            }
            FieldOf(dialog, "panelsData").SetValue(dialog, panels);
        }

        // The character tab: its name rules; one of the gender toggles is on; each customisation row scrolls a horizontal group of its toggles; the face
        // toggles show a picture per face of each gender.
        private static void CharacterParts(Component panel)
        {
            // The name rules are the config asset loaded from Resources.
            Placeholders.SetField(panel, "characterNameConfig", Resources.Load<CharacterNameConfig>("Config/Shop/CharacterNameConfig"));
            // The gender group is a plain RectTransform object under the panel, made without
            // Child.
            GameObject genderGroup = new GameObject("genderGroup");
            genderGroup.AddComponent<RectTransform>().SetParent(panel.transform, false);
            ToggleGroup genders = genderGroup.AddComponent<ToggleGroup>();
            ((Toggle)Field(panel, "maleToggle")).group = genders;
            ((Toggle)Field(panel, "femaleToggle")).group = genders;
            // Each of the four customisation rows scrolls its own group.
            foreach (string row in new[] { "facePresetHolder", "eyeColorHolder", "hairColorHolder", "skinColorHolder" })
            {
                ScrollsItsGroup(Field(panel, row));
            }
            object faces = Field(panel, "facePresetHolder");
            // The face row's toggles are made from a full HairStyleCharacterCustomizationToggle
            // prefab.
            Link(faces, "prefab", Create(typeof(HairStyleCharacterCustomizationToggle)));
            foreach (string field in new[] { "selectedSprite", "unSelectedSprite" })
            {
                // Each sprite field gets a two-element array, loaded from Shop/ plus the field
                // name plus 1 or 2, e.g. Shop/selectedSprite1.
                Placeholders.SetField(faces, field, new[] { Resources.Load<Sprite>("Shop/" + field + "1"), Resources.Load<Sprite>("Shop/" + field + "2") });
            }
        }

        // A horizontal toggle list scrolls a horizontal group of its toggles.
        private static void ScrollsItsGroup(object holder)
        {
            // The group's object gets a horizontal layout and becomes the scroll view's content.
            ToggleGroup group = (ToggleGroup)Field(holder, "group");
            group.gameObject.AddComponent<HorizontalLayoutGroup>();
            ((ScrollRect)Field(holder, "scrollRect")).content = (RectTransform)group.transform;
        }

        // The face models of the character customisation asset bundle, each with the eyes, skin and hair it colours.
        public static void RegisterCharacterFaces(params string[] faces)
        {
            // Each named face becomes its own CharacterShopAvatar prefab.
            foreach (string face in faces)
            {
                CharacterShopAvatar avatar = Engine.CreatePrefab<CharacterShopAvatar>();
                // Eyes, skin and hair are children with a SkinnedMeshRenderer each, stored in the
                // avatar's field of the same name.
                foreach (string part in new[] { "eyes", "skin", "hair" })
                {
                    GameObject mesh = new GameObject(part);
                    mesh.transform.SetParent(avatar.transform, false);
                    Placeholders.SetField(avatar, part, mesh.AddComponent<SkinnedMeshRenderer>());
                }
                // Registered under the asset bundle path plus the face name.
                Engine.RegisterPrefab("AssetBundles/CharacterCustomization/CharacterCustomization/" + face, avatar.gameObject);
            }
        }

        // The bank's two lists of currency items on the panel's curve, each under its header row.
        private static void BankParts(Component panel)
        {
            // Both currency lists share one curve controller on the panel; their header rows get
            // horizontal layouts.
            Component curve = Curve(panel);
            ((GameObject)FieldOf(panel, "softCurrencyHeaderRow").GetValue(panel)).AddComponent<HorizontalLayoutGroup>();
            ((GameObject)FieldOf(panel, "hardCurrencyHeaderRow").GetValue(panel)).AddComponent<HorizontalLayoutGroup>();
            // Soft and hard currency items are pooled separately, as bank_soft and bank_hard.
            CurveItems(panel, "bankSoftCurrencyShopCurveItemController", typeof(ShopSoftCurrencyItem), "bank_soft", curve);
            CurveItems(panel, "bankHardCurrencyShopCurveItemController", typeof(ShopHardCurrencyItem), "bank_hard", curve);
        }

        // A panel whose rows bend along the shop's curve carries the curve's layout controller.
        private static Component Curve(Component panel)
        {
            // Added to the panel's own object and filled at once.
            Component curve = panel.gameObject.AddComponent<CurveHorizontalLayoutController>();
            Placeholders.Fill(curve);
            return curve;
        }

        // A curve list: pooled rows (horizontal layout groups) of items made from the item's own prefab.
        private static void CurveItems(Component panel, string field, Type item, string pool, Component curve)
        {
            // The controller is the panel's field of that name.
            Component controller = (Component)FieldOf(panel, field).GetValue(panel);
            Component row = Engine.CreatePrefab(typeof(PoolObject));
            row.gameObject.AddComponent<HorizontalLayoutGroup>();
            Link(controller, "rowPrefab", row);
            // The item is a full prefab of the item type with a PoolObject added and filled
            // afterwards.
            Component prefab = Create(item);
            PoolObject pooled = prefab.gameObject.AddComponent<PoolObject>();
            Placeholders.Fill(pooled);
            Link(controller, "itemPrefab", pooled);
            Link(controller, "curveController", curve);
            // Three items a row, at most 32 pooled, not force-returned.
            Placeholders.SetField(controller, "itemPerRow", 3);
            Placeholders.SetField(controller, "poolName", pool);
            Placeholders.SetField(controller, "poolOption", new PoolOptions { MaximumSize = 32, ForceReturn = false });
        }

        // The loot box model: a mesh for the box, and for each symbol a mesh and its glow, all with their materials.
        private static void LootBoxModel(Component item)
        {
            // The symbol list is a private field read by reflection; its entry type is the list's
            // generic argument.
            FieldInfo symbols = typeof(LootBoxItem).GetField("LootBoxSymbols", BindingFlags.Instance | BindingFlags.NonPublic);
            Type entry = symbols.FieldType.GetGenericArguments()[0];
            // Entries are appended to the list the item already holds.
            IList list = (IList)symbols.GetValue(item);
            // One entry per loot-box symbol: the symbol value and two inactive mesh children named
            // after it, ending in Symbol and FXSymbol.
            foreach (object symbol in Enum.GetValues(typeof(GameDataLootbox.LootBoxSymbol)))
            {
                object value = Activator.CreateInstance(entry);
                entry.GetField("Symbol").SetValue(value, symbol);
                entry.GetField("SymbolTransform").SetValue(value, Mesh(item.transform, symbol + "Symbol"));
                entry.GetField("FXSymbolTransform").SetValue(value, Mesh(item.transform, symbol + "FXSymbol"));
                list.Add(value);
            }
            // The box itself is the item's LootBoxTransform, which gets a renderer directly.
            Transform box = (Transform)typeof(LootBoxItem).GetField("LootBoxTransform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
            Mesh(box);
            Animator animator = (Animator)typeof(LootBoxItem).GetField("animator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
            LootBoxAnimationEvent receiver = (LootBoxAnimationEvent)typeof(LootBoxItem).GetField("animationEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
            // When the LootBox_OpenB state ends, the item's animation-event receiver is told the
            // animation finished.
            animator.gameObject.AddComponent<ClipEndEvent>().Init(animator, "LootBox_OpenB", receiver, nameof(LootBoxAnimationEvent.OnAnimationFinished));
        }

        private static Transform Mesh(Transform parent, string name)
        {
            // Symbol meshes start hidden.
            GameObject mesh = new GameObject(name);
            mesh.transform.SetParent(parent, false);
            mesh.SetActive(false);
            return Mesh(mesh.transform);
        }

        private static Transform Mesh(Transform mesh)
        {
            // Each mesh gets a new material with Unity's Standard shader rather than a shared one.
            mesh.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            return mesh;
        }
    }

    // An animation clip's event as the clip asset holds it: when the animator's state ends, the named method of the
    // receiver is called, as Unity calls an event's function on the animated object. Where the controller enters the
    // state on the bool of its name, setting that bool plays it.
    public class ClipEndEvent : MonoBehaviour
    {
        /// <summary>
        /// These settings are serialized, so copies of a prefab carrying this component keep them;
        /// fired is not, so every copy starts unfired.
        /// </summary>
        [SerializeField] private Animator animator;
        [SerializeField] private string state;
        [SerializeField] private MonoBehaviour receiver;
        [SerializeField] private string function;
        [SerializeField] private bool enteredOnBool;
        /// <summary>
        /// True once the call has been made for the current stay in the state.
        /// </summary>
        private bool fired;

        /// <summary>
        /// Called right after AddComponent; nothing else sets these fields.
        /// </summary>
        public void Init(Animator animator, string state, MonoBehaviour receiver, string function, bool enteredOnBool = false)
        {
            this.animator = animator;
            this.state = state;
            this.receiver = receiver;
            this.function = function;
            this.enteredOnBool = enteredOnBool;
        }

        private void Update()
        {
            // Polled every frame, on layer 0 only.
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            // With enteredOnBool, a set bool while the state is not current makes the animator
            // play the state from its start.
            if (enteredOnBool && !info.IsName(state) && animator.GetBool(state))
            {
                animator.Play(state, 0, 0f);
            }
            else if (!info.IsName(state))
            {
                // Leaving the state rearms the event for the next entry.
                fired = false;
            }
            else if (!fired && info.normalizedTime >= 1f)
            {
                // normalizedTime reaches 1 at the end of the clip's first run; fired keeps a
                // looping clip from calling again on later runs. The method is bound by name on
                // the receiver and must take no arguments and return void.
                fired = true;
                ((Action)Delegate.CreateDelegate(typeof(Action), receiver, function))();
            }
        }
    }
}
