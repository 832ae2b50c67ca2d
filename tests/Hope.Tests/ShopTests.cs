/*
 * Drives one full game session per test through the shop, the loot-box dialogs and in-app
 * purchases. Each test clicks UI paths, waits for text in the screen dump, and then checks the
 * server log and the player's state. Every test starts a new guest through EnterMenu, so each
 * balance and count it asserts comes from a fresh account or is captured just before the action.
 * The tests share the "Engine" collection, which xUnit runs one test at a time, because they use
 * the same static managers and CurrentPlayer. TestBillingSwitch is static, so the one test that
 * sets it restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using TaltaTix.GameState;
using TaltaTix.Hope.Enums;
using TaltaTix.Hope.Purchase;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Store;
using TaltaTix.Store.Model;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using UnityEngine.Headless;
using UnityEngine.Purchasing;
using Xunit;

namespace Hope.Tests
{
    // Jobs L1..L3 and S1..S9: loot boxes, the shop and in-app purchases, from the start against the server stand-in.
    [Collection("Engine")]
    public class ShopTests
    {
        // A new guest in the main menu, past the storytelling dialog the first visit opens.
        private static void EnterMenu(GameSession game)
        {
            // Starting as a guest registers a new account, so the starting currencies and the
            // single owned loot box the tests rely on belong to a new player each time.
            game.StartAsGuest();
            // WaitFor runs the game loop until the given text is in the screen dump and returns
            // that dump, which later assertions search.
            game.WaitFor("MainMenuDialog(Clone)/lootBoxButton");
        }

        /// <summary>
        /// The new guest owns one box, shown as "1/1". Opening it sends open_loot_box, empties the
        /// manager's box list and adds one equipment. Both buy-more buttons, on the reward dialog
        /// and on the empty inventory, lead to the shop's promotion tab.
        /// </summary>
        [Fact]
        public void AnOwnedLootBoxOpensAndItsRewardsAreInTheInventory()
        {
            using (GameSession game = new GameSession())
            {
                EnterMenu(game);
                game.Click("lootBoxButton");
                // The empty inventory's text is in its panel, hidden while a box is owned.
                Assert.DoesNotContain("inventoryEmptyText", game.WaitFor("LootBoxDialog(Clone)/inventoryPanel/currentSelectIndex  text \"1/1\""));
                // Counted before opening, so the assertion below checks that exactly one piece was
                // added, whatever the guest starts with.
                int equipment = CurrentPlayer.Data.Equipments.Count;
                game.Click("openNowButton");
                string screen = game.WaitFor("LootBoxRewardDialog(Clone)/doneButton");

                Assert.Contains("\"action\":\"open_loot_box\"", game.ServerLog);
                // The guest's only box is gone from the manager's list once the reward dialog
                // shows.
                Assert.Empty(LootBoxManager.Instance.PlayerLootBoxes);
                Assert.Equal(equipment + 1, CurrentPlayer.Data.Equipments.Count);
                Assert.Contains("EquipmentHolder(Clone)", screen);
                Assert.Contains("CardHolder(Clone)", screen);
                // The reward list holds at least two items, and the second is a button. The wait
                // after this line expects the soft-currency text in invariant N0 format, so a
                // balance of 7000 reads "7,000".
                game.WaitFor("RewardItem(Clone)[2]  button\n");
                // The top bar shows the currencies after the box, with its buttons.
                screen = game.WaitFor("LootBoxRewardDialog(Clone)/topBarPlaceHolder/TopBar(Clone)/softCurrencyButton/buttonText  text \"" + CurrentPlayer.Profile.SoftCurrency.ToString("N0", CultureInfo.InvariantCulture) + "\"");
                // The home button is on the instantiated top bar, and no bare template sits under
                // its placeholder.
                Assert.Contains("LootBoxRewardDialog(Clone)/topBarPlaceHolder/TopBar(Clone)/homeButton  button", screen);
                Assert.DoesNotContain("topBarPlaceHolder/prefab", screen);

                // The reward dialog's buy-more button opens the shop with the promotion tab
                // selected.
                game.Click("LootBoxRewardDialog(Clone)/buyMoreButton");
                game.WaitFor("ShopDialog(Clone)/tabPanel/promotionTab  toggle on");

                // With no box left, the loot-box dialog shows its empty inventory's text and no info button.
                game.Click("ShopDialog(Clone)/topBarPlaceHolder/TopBar(Clone)/backButton");
                // Leaving the shop returns to the reward dialog, which is still open; its done
                // button closes it before the menu's loot-box button is clicked again.
                game.WaitGone("ShopDialog(Clone)");
                game.Click("LootBoxRewardDialog(Clone)/doneButton");
                game.Click("lootBoxButton");
                // The expected text includes the color tag, so the wait matches the raw rich-text
                // string, not the rendered words.
                Assert.DoesNotContain("/infoButton", game.WaitFor("LootBoxDialog(Clone)/emptyInventoryPanel/inventoryEmptyText  text \"You have no loot boxes. Win battles or <color=#000000>buy more</color>.\""));
                game.WaitFor("LootBoxDialog(Clone)/emptyInventoryPanel/buyMoreButton/buyMoreText  text \"Buy more\"");
                // The empty inventory's own buy-more button also lands on the promotion tab.
                game.Click("LootBoxDialog(Clone)/emptyInventoryPanel/buyMoreButton");
                game.WaitFor("ShopDialog(Clone)/tabPanel/promotionTab  toggle on");
            }
        }

        /// <summary>
        /// The menu's hard-currency button opens the shop on its bank tab. Each tab then opens its
        /// own panel, and an emote is bought for 40 hard currency.
        /// </summary>
        [Fact]
        public void EveryShopTabOpensTheCurrencyButtonsOpenTheBankAndAnEmoteIsBought()
        {
            using (GameSession game = new GameSession())
            {
                EnterMenu(game);
                game.Click("MainMenuDialog(Clone)/hardCurrencyButton");
                game.WaitFor("ShopDialog(Clone)/tabPanel/bankTab  toggle on");
                // Each pair is a tab's name prefix and its panel's prefix. For example, ("emotes",
                // "Emote") clicks "emotesTab" and reads "EmoteShopPanel(Clone)". The list ends on
                // the bank tab it started from.
                foreach ((string tab, string panel) in new[]
                {
                    ("promotion", "Promotion"), ("skill", "Skill"), ("weapon", "Weapon"), ("emotes", "Emote"), ("character", "Character"), ("bank", "Bank"),
                })
                {
                    game.Click(tab + "Tab");
                    // The panel is read only after the clicked tab shows as on. The regex that
                    // follows matches a template word only when a slash or whitespace comes right
                    // after it; an instance has "(Clone)" after its name, so
                    // "shopItemPrefab(Clone)/" does not match, while a bare "shopItemPrefab/"
                    // would.
                    game.WaitFor("ShopDialog(Clone)/tabPanel/" + tab + "Tab  toggle on");
                    // The panel's row and popup templates are prefabs of their own: no blank copy shows.
                    Assert.DoesNotMatch(@"/\w*([Pp]refab|Popup|HeaderRow|[Ss]hop\w*Item)[/\s]", game.WaitFor("ShopDialog(Clone)/contentPanel/" + panel + "ShopPanel(Clone)\n"));
                }

                // S8: an emote from the emote tab, for hard currency, is then in the inventory; its buy button asks first (declined
                // here), and its preview's buy button asks and buys it.
                game.Click("emotesTab");
                // The test takes the emote at index 3, priced 40, to be EmoteTauntThumb. The
                // inventory must lack it first, so the final NotNull shows that the purchase added
                // it.
                game.WaitFor("emote_item[3]/buyButton/priceText  text \"40\"");
                Assert.Null(CurrentPlayer.EmoteManager.Inventory.GetEmote("EmoteTauntThumb"));
                // Captured before buying, so the balance can be checked as hard - 40.
                long hard = CurrentPlayer.Profile.HardCurrency;
                // This first click only opens the confirmation; declining it below must buy
                // nothing.
                game.Click("emote_item[3]/buyButton/buyButton");
                // The popups' templates are prefabs of their own: only the opened popup shows.
                Assert.DoesNotMatch("/(confirmationPopupPrefab|cardPopupPrefab)[/\\s]", game.WaitFor("confirmationPopupPrefab(Clone)/noButton"));
                game.Click("confirmationPopupPrefab(Clone)/noButton");
                // The declined popup is gone before the preview opens, so the yesButton clicked
                // later belongs to the preview's confirmation.
                game.WaitGone("confirmationPopupPrefab(Clone)");
                game.Click("emote_item[3]/previewButton");
                game.WaitFor("EmotePreviewDialog(Clone)/priceButton/priceText  text \"40\"");
                game.Click("EmotePreviewDialog(Clone)/priceButton/buyButton");
                game.Click("confirmationPopupPrefab(Clone)/yesButton");
                // The item switches to its purchased state once the server has answered.
                game.WaitFor("emote_item[3]/purchasedButtonRoot");
                Assert.Contains("-> {\"action\":\"purchase_emote\"", game.ServerLog);
                // Only one purchase happened, because the declined first try took nothing, so the
                // balance is exactly 40 lower.
                Assert.Equal(hard - 40, CurrentPlayer.Profile.HardCurrency);
                Assert.NotNull(CurrentPlayer.EmoteManager.Inventory.GetEmote("EmoteTauntThumb"));
            }
        }

        /// <summary>
        /// Buys a daily-offer card on the skill tab for soft currency. The test reads which card it
        /// is from the screen and expects the balance to drop without naming a price.
        /// </summary>
        [Fact]
        public void ADailyOfferCardIsBoughtForTheSoftCurrencyTheServerReports()
        {
            using (GameSession game = new GameSession())
            {
                EnterMenu(game);
                game.Click("shopButton");
                game.WaitFor("ShopDialog(Clone)/tabPanel/skillTab");
                game.Click("skillTab");
                string screen = game.WaitFor("dailyOfferPanel/");
                Assert.DoesNotContain("Sold out", screen);
                // The card's id comes from the buy button's path:
                // "dailyOfferPanel/ls-07/buyButton/buyButton" gives "ls-07". The [\w-] class lets
                // ids contain hyphens.
                string card = Regex.Match(screen, @"dailyOfferPanel/([\w-]+)/buyButton/buyButton").Groups[1].Value;
                Assert.Contains("dailyOfferPanel/" + card + "/amountText  text \"x1\"", screen);
                long soft = CurrentPlayer.Profile.SoftCurrency;
                // Decided before buying, because afterwards the card is in the inventory. An
                // unowned card gets the "New card unlocked!" title and an owned one gets "You got
                // a card!".
                string title = CurrentPlayer.CardManager.Inventory.GetCard(card) == null ? "New card unlocked!" : "You got a card!";
                game.Click("dailyOfferPanel/" + card + "/buyButton/buyButton");
                game.Click("confirmationPopupPrefab(Clone)/yesButton");
                game.WaitFor("cardPopupPrefab(Clone)/titleText  text \"" + title + "\"");
                // The bought offer then shows as sold out.
                game.WaitFor("dailyOfferPanel/" + card + "/soldOutPanel/soldOutMessage  text \"Sold out\"");

                Assert.Contains("\"action\":\"purchase_card\"", game.ServerLog);
                // Only a decrease is checked, since the price is whatever the server reports.
                Assert.True(CurrentPlayer.Profile.SoftCurrency < soft);
                Assert.NotNull(CurrentPlayer.CardManager.Inventory.GetCard(card));
            }
        }

        /// <summary>
        /// Each bank_soft_item[2] purchase trades 50 hard for 3000 soft. The asserts imply a new
        /// guest starts with 100 hard and 1000 soft, so two purchases leave 0 and 7000.
        /// </summary>
        [Fact]
        public void HardCurrencyBuysSoftCurrencyUntilTooLittleShowsNotEnoughAndSendsNothing()
        {
            using (GameSession game = new GameSession())
            {
                EnterMenu(game);
                game.Click("MainMenuDialog(Clone)/hardCurrencyButton");
                // Each of the two rounds waits for the price, confirms, waits for the x3000
                // receive popup and closes it.
                for (int i = 0; i < 2; i++)
                {
                    game.WaitFor("bank_soft_item[2]/buyButton/priceText  text \"50\"");
                    game.Click("bank_soft_item[2]/buyButton/buyButton");
                    game.Click("confirmationPopupPrefab(Clone)/yesButton");
                    game.WaitFor("receivePopup(Clone)/amountText  text \"x3000\"");
                    game.Click("receivePopup(Clone)/button");
                }
                Assert.Equal(0, CurrentPlayer.Profile.HardCurrency);
                Assert.Equal(7000, CurrentPlayer.Profile.SoftCurrency);

                // With 0 hard left, confirming the other bank item leads to the common modal
                // dialog instead of a request.
                game.Click("bank_soft_item[1]/buyButton/buyButton");
                game.Click("confirmationPopupPrefab(Clone)/yesButton");
                game.WaitFor("CommonModalDialog(Clone)/yesButton");
                // In the log, "-> " marks requests the game sent; only the two successful
                // exchanges were sent.
                Assert.Equal(2, Regex.Matches(game.ServerLog, "-> \\{\"action\":\"exchange_currency\"").Count);
            }
        }

        /// <summary>
        /// The bought box joins the guest's own, so the list holds 2. Open-now opens one box and
        /// next opens the other, each with its own open_loot_box request.
        /// </summary>
        [Fact]
        public void ANpcLootBoxIsBoughtThenOpensFromTheReceivedDialogAndOpenNextTakesTheNextBox()
        {
            using (GameSession game = new GameSession())
            {
                EnterMenu(game);
                game.Click("shopButton");
                game.WaitFor("ShopDialog(Clone)/tabPanel/skillTab");
                game.Click("skillTab");
                game.WaitFor("shopLootBoxItem(Clone)[1]/buyButton/priceText  text \"20\"");
                game.Click("shopLootBoxItem(Clone)[1]/buyButton/buyButton");
                game.Click("confirmationPopupPrefab(Clone)/yesButton");
                game.WaitFor("ReceivedLootBoxDialog(Clone)/amountText  text \"x1\"");
                Assert.Contains("\"action\":\"purchase_loot_box_weapon_master\"", game.ServerLog);
                // The box's price of 20 comes out of the hard currency, which leaves 80.
                Assert.Equal(80, CurrentPlayer.Profile.HardCurrency);
                Assert.Equal(2, LootBoxManager.Instance.PlayerLootBoxes.Count);

                game.Click("ReceivedLootBoxDialog(Clone)/openNowButton");
                game.WaitFor("LootBoxRewardDialog(Clone)/nextButton");
                // Open-now takes one box, so one remains and the reward dialog offers next.
                Assert.Single(LootBoxManager.Instance.PlayerLootBoxes);
                game.Click("LootBoxRewardDialog(Clone)/nextButton");
                // After the last box, the reward dialog offers buy-more instead of next.
                game.WaitFor("LootBoxRewardDialog(Clone)/buyMoreButton");
                Assert.Empty(LootBoxManager.Instance.PlayerLootBoxes);
                Assert.Equal(2, Regex.Matches(game.ServerLog, "-> \\{\"action\":\"open_loot_box\"").Count);
            }
        }

        /// <summary>
        /// Gear from the weapon tab costs its shown price in soft currency and adds one equipment.
        /// </summary>
        [Fact]
        public void GearIsBoughtFromTheBlacksmithForItsPriceAndIsInTheInventory()
        {
            using (GameSession game = new GameSession())
            {
                EnterMenu(game);
                game.Click("shopButton");
                game.WaitFor("ShopDialog(Clone)/tabPanel/weaponTab");
                game.Click("weaponTab");
                string screen = game.WaitFor("ShopEquipmentItemUI(Clone)[1]/buyButton/priceText");
                // The price is parsed from the first item's price text, so a text of "250" gives
                // 250.
                long price = long.Parse(Regex.Match(screen, @"ShopEquipmentItemUI\(Clone\)\[1\]/buyButton/priceText  text ""(\d+)""").Groups[1].Value);
                long soft = CurrentPlayer.Profile.SoftCurrency;
                int equipment = CurrentPlayer.Data.Equipments.Count;
                game.Click("ShopEquipmentItemUI(Clone)[1]/buyButton/buyButton");
                game.Click("confirmationPopupPrefab(Clone)/yesButton");
                game.WaitFor("ShopReceivedEquipmentPopup(Clone)/closeButton");

                Assert.Contains("\"action\":\"purchase_equipment\"", game.ServerLog);
                // Exactly the shown price comes off, so the displayed and charged amounts agree.
                Assert.Equal(soft - price, CurrentPlayer.Profile.SoftCurrency);
                Assert.Equal(equipment + 1, CurrentPlayer.Data.Equipments.Count);
            }
        }

        /// <summary>
        /// The info dialog for the guest's box shows its title and one row per rarity, read from
        /// game data.
        /// </summary>
        [Fact]
        public void TheLootBoxInfoShowsTheRarityChancesAndCountsFromGameData()
        {
            using (GameSession game = new GameSession())
            {
                EnterMenu(game);
                game.Click("lootBoxButton");
                game.WaitFor("LootBoxDialog(Clone)/inventoryPanel/infoButton");
                game.Click("LootBoxDialog(Clone)/inventoryPanel/infoButton");
                string screen = game.WaitFor("LootBoxInfoDialog(Clone)/closeButton");

                // Row 1 shows a rarity with its count range, and row 3 shows the rates per rarity.
                Assert.Contains("LootBoxInfoDialog(Clone)/titleText  text \"Lb Quest\"", screen);
                Assert.Contains("itemPrefab(Clone)[1]/rarityText  text \"Rare\"", screen);
                Assert.Contains("itemPrefab(Clone)[1]/descriptionText  text \"1-2\"", screen);
                Assert.Contains("itemPrefab(Clone)[3]/commonRateText  text \"70\"", screen);
                Assert.Contains("itemPrefab(Clone)[3]/legendaryRateText  text \"2\"", screen);
            }
        }

        /// <summary>
        /// Without the billing switch, real-money purchases come back unpaid: an error popup, no
        /// buy_product request and no currency. The offer details list the starter pack, and the
        /// store's state offers and period rules are checked directly.
        /// </summary>
        [Fact]
        public void RealMoneyPurchasesAreAnsweredUnpaidAndGrantNothingTheOfferDetailsShowThePackageAndAStateChangeOffersIt()
        {
            using (GameSession game = new GameSession())
            {
                EnterMenu(game);
                game.Click("MainMenuDialog(Clone)/hardCurrencyButton");
                game.WaitFor("bank_hard_item/itemMessage  text \"x100\"");
                long hard = CurrentPlayer.Profile.HardCurrency;
                game.Click("bank_hard_item/buyButton/buyButton");
                // The bank item's real-money purchase ends in the purchase error popup.
                game.WaitFor("IAPResponseDialog(Clone)/popupContent/purchaseErrorPrefab(Clone)/closeButton");
                game.Click("purchaseErrorPrefab(Clone)/closeButton");

                game.Click("promotionTab");
                // Promotion prices are shown in money, such as "$0.01", not in game currency.
                game.WaitFor("ShopPromotionItem(Clone)/buyButton/priceText  text \"$0.01\"");
                game.Click("ShopPromotionItem(Clone)/buyButton/buyButton");
                game.WaitFor("IAPResponseDialog(Clone)/popupContent/purchaseErrorPrefab(Clone)/closeButton");
                game.Click("purchaseErrorPrefab(Clone)/closeButton");
                game.WaitGone("IAPResponseDialog(Clone)");
                // Both failed purchases left the balance unchanged.
                Assert.Equal(hard, CurrentPlayer.Profile.HardCurrency);
                // An unpaid answer sends no buy_product request to the server at all.
                Assert.DoesNotContain("\"action\":\"buy_product\"", game.ServerLog);

                game.Click("ShopPromotionItem(Clone)/viewAllButton");
                // View-all opens the details of the promotion's package.
                string screen = game.WaitFor("OfferDetailsDialog(Clone)/titleText  text \"Starter pack\"");
                Assert.Contains("OfferEquipmentItem(Clone)/equipmentNameText  text \"Rare Long Sword\"", screen);
                Assert.Contains("contentRowPrefab(Clone)/cardHolderPrefab(Clone)", screen);
                Assert.Contains("offerItemPrefab(Clone)[1]/amountText  text \"x1\"", screen);
                // Item 2's amount of "300" matches the hard currency the paid promotion adds in
                // the last test.
                Assert.Contains("offerItemPrefab(Clone)[2]/amountText  text \"300\"", screen);
                game.Run(1f);
                game.Click("OfferDetailsDialog(Clone)/backButton");
                game.WaitGone("OfferDetailsDialog(Clone)");

                // S9: on a change to a game state, the store offers the products of that state whose period and criteria hold.
                List<string> offered = new List<string>();
                // The handler records each offered product as "stateId:productId", so the assert
                // shows both which state offered it and what was offered.
                TAStoreService.ProductAvailableAtGameStateHandler listen = (products, state) => offered.AddRange(products.Select(p => state.StateID + ":" + p.ProductID));
                TAStoreService.Instance.ProductAvailableAtGameState += listen;
                // Going to SpecialOffers and back to MainMenu makes two state changes; the assert
                // expects exactly one offer from the first.
                GameStateManager.Instance.GoToState((int)GameStateID.SpecialOffers);
                GameStateManager.Instance.GoToState((int)GameStateID.MainMenu);
                // Unsubscribed before asserting, so later state changes add nothing to the list.
                TAStoreService.Instance.ProductAvailableAtGameState -= listen;
                Assert.Equal(new[] { (int)GameStateID.SpecialOffers + ":starter-pack" }, offered);
                // Each validator reports the criterion type it checks, in the order of the names
                // asserted below.
                CriterionValidator[] validators =
                {
                    new ReachLevelCriterionValidator(), new ReachRankCriterionValidator(), new WinStreakCriterionValidator(),
                    new LoseStreakCriterionValidator(), new HadSpecificCardCriterionValidator(),
                };
                Assert.Equal(new[] { "reach_level", "reach_pvp_rank", "win_streak", "lose_streak", "have_specific_card" }, validators.Select(v => v.CriterionType));
                // Called inside the session, so the store service and its clock exist.
                PeriodsAreValidOnlyOnTheirDatesAndWeekdays();
            }
        }

        // The store's period rules, against the store's clock (the server time in the local time zone).
        private static void PeriodsAreValidOnlyOnTheirDatesAndWeekdays()
        {
            // Only the date is kept, so periods are compared by day, not by time.
            DateTime today = TAStoreService.Instance.GetStoreDateTime().Date;
            // Today's weekday flag. otherDays clears just that flag from the mask, so a period
            // with otherDays holds on any weekday except today's.
            Period.WeekDay weekday = Period.ConvertToWeekDay(today.DayOfWeek);
            Period.WeekDay otherDays = (Period.WeekDay)127 & ~weekday;
            PeriodValidator validator = new PeriodValidator();
            // Each string is deserialized into a Period, and the whole list is checked at once.
            bool Valid(params string[] periods) => validator.IsPeriodsValid(periods.Select(JsonConvert.DeserializeObject<Period>).ToList());
            // Builds a period's JSON with yyyy-MM-dd dates and the weekday mask as an integer;
            // days defaults to Any.
            string Dates(DateTime from, DateTime to, Period.WeekDay days = Period.WeekDay.Any) =>
                $"{{\"start_date\":\"{from:yyyy-MM-dd}\",\"end_date\":\"{to:yyyy-MM-dd}\",\"weekdays\":{(int)days}}}";

            // An empty list of periods counts as valid.
            Assert.True(Valid());
            // Start and end dates are inclusive, so a one-day period of today holds.
            Assert.True(Valid(Dates(today, today)));
            // The past week and the future week both fail, since neither contains today.
            Assert.False(Valid(Dates(today.AddDays(-7), today.AddDays(-1))));
            Assert.False(Valid(Dates(today.AddDays(1), today.AddDays(7))));
            // Inside the date range the weekday mask decides: today's flag holds and the mask of
            // all other days fails.
            Assert.True(Valid(Dates(today.AddDays(-7), today.AddDays(7), weekday)));
            Assert.False(Valid(Dates(today.AddDays(-7), today.AddDays(7), otherDays)));
            // One valid period in the list is enough; the expired one does not make the list fail.
            Assert.True(Valid(Dates(today.AddDays(-7), today.AddDays(-1)), Dates(today, today.AddDays(1))));
        }

        /// <summary>
        /// The paid billing answer carries a package name. A foreign name gets server error 4002
        /// and no gems, while the game's own name grants 100 plus 50 extra. The promotion then adds
        /// 300 gems, a box, a sword and 5 cards, and disappears from the tab.
        /// </summary>
        [Fact]
        public void OnlyATestMakesTheBillingAnswerPaidThenTheServerGrantsTheGemsAndThePromotionPackageWhichIsThenHidden()
        {
            using (GameSession game = new GameSession())
            {
                try
                {
                    EnterMenu(game);
                    game.Click("MainMenuDialog(Clone)/hardCurrencyButton");
                    game.WaitFor("bank_hard_item/itemMessage  text \"x100\"");
                    long hard = CurrentPlayer.Profile.HardCurrency;
                    TestBillingSwitch.AnswerPaid = true;
                    // Set before the click, so the billing answer for this purchase carries this
                    // package name.
                    TestBillingSwitch.PackageName = "com.other.app";
                    game.Click("bank_hard_item/buyButton/buyButton");
                    game.WaitFor("IAPResponseDialog(Clone)/popupContent/purchaseErrorPrefab(Clone)/closeButton");
                    // "<- " marks the server's reply; this error reply grants nothing.
                    Assert.Matches("<- \\{\"action\":\"buy_product\",\"server_time\":\\d+,\"error\":\\{\"error_code\":4002", game.ServerLog);
                    Assert.Equal(hard, CurrentPlayer.Profile.HardCurrency);
                    game.Click("purchaseErrorPrefab(Clone)/closeButton");
                    game.WaitGone("IAPResponseDialog(Clone)");

                    TestBillingSwitch.PackageName = "com.taltatix.hope";
                    game.Click("bank_hard_item/buyButton/buyButton");
                    // With the matching package the server grants the base amount, shown as x100,
                    // plus the extra, shown as +50.
                    string screen = game.WaitFor("shopReceiveCurrencyPrefab(Clone)/amountText  text \"x100\"");
                    Assert.Contains("shopReceiveCurrencyPrefab(Clone)/extraAmountText  text \"+50\"", screen);
                    Assert.Contains("\"package_name\":\"com.taltatix.hope\",\"passwd\"", game.ServerLog);
                    // The purchase token from the billing answer starts with "test-token.TEST.".
                    Assert.Contains("\"product_id\":\"com.hope.gems.small\",\"purchase_token\":\"test-token.TEST.", game.ServerLog);
                    // 100 base plus 50 extra gives hard + 150.
                    Assert.Equal(hard + 150, CurrentPlayer.Profile.HardCurrency);
                    game.Click("shopReceiveCurrencyPrefab(Clone)/button");
                    game.WaitGone("IAPResponseDialog(Clone)");
                    // The shop's top bar shows the new total as plain digits, with no N0
                    // separators.
                    game.WaitFor("ShopDialog(Clone)/topBarPlaceHolder/TopBar(Clone)/hardCurrencyButton/buttonText  text \"" + (hard + 150) + "\"");

                    game.Click("promotionTab");
                    game.WaitFor("ShopPromotionItem(Clone)/buyButton/buyButton");
                    // Counts are captured before the promotion, so each reward is checked as a
                    // difference.
                    int boxes = LootBoxManager.Instance.PlayerLootBoxes.Count;
                    int equipment = CurrentPlayer.Data.Equipments.Count;
                    // This line needs the guest to own "ls-07" already, since it reads Amount from
                    // the card GetCard returns.
                    int cards = CurrentPlayer.CardManager.Inventory.GetCard("ls-07").Amount;
                    game.Click("ShopPromotionItem(Clone)/buyButton/buyButton");
                    // Waiting for the fourth reward row means the popup lists its rewards before
                    // the first three are read.
                    screen = game.WaitFor("ShopPromotionRewardPopup(Clone)/rewardItemContent/RewardItem(Clone)[4]/itemName");
                    Assert.Contains("RewardItem(Clone)[1]/itemName  text \"Rare Long Sword\"", screen);
                    Assert.Contains("RewardItem(Clone)[2]/itemName  text \"Heavy Strike (Long Sword)\"", screen);
                    Assert.Contains("RewardItem(Clone)[3]/itemName  text \"Lb Wm 1\"", screen);
                    // The promotion's 300 gems come on top of the earlier 150.
                    Assert.Equal(hard + 450, CurrentPlayer.Profile.HardCurrency);
                    Assert.Equal(boxes + 1, LootBoxManager.Instance.PlayerLootBoxes.Count);
                    Assert.Equal(equipment + 1, CurrentPlayer.Data.Equipments.Count);
                    Assert.Equal(cards + 5, CurrentPlayer.CardManager.Inventory.GetCard("ls-07").Amount);
                    // A bought promotion is no longer listed.
                    Assert.DoesNotContain("ShopPromotionItem(Clone)", screen);
                }
                finally
                {
                    // Restored in finally, even when an assert fails, so the next tests in the
                    // collection get unpaid answers again.
                    TestBillingSwitch.AnswerPaid = false;
                    TestBillingSwitch.PackageName = string.Empty;
                }
            }
        }
    }
}
