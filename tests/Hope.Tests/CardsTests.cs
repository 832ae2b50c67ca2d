/*
 * Drives the game headlessly through GameSession to check the inventory, card, gear and emote
 * screens against the client's own model and against the requests the local server logs. Most
 * tests start a guest through AtMainMenu or WithAFullDeck. Some first rewrite the server's data in
 * a fresh temp folder through ServerData's callback. Each test clicks UI paths and waits on screen
 * dumps, reads shown values with Text, and then compares them with CurrentPlayer's managers. Sent
 * and WaitSent pick the last logged request of an action. OpenDeckCard and OpenHelmet walk from
 * the menu to a card's or a helmet's details. Every test that makes a data folder deletes it only
 * after its session is disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Jobs C1..C10: inventory, cards, equipment and emotes, played from the start against the server stand-in.
    [Collection("Engine")]
    public class CardsTests
    {
        /// <summary>
        /// Root path of the inventory dialog's clone in the screen dumps; every inventory path
        /// below is built on it.
        /// </summary>
        private const string Inventory = "InventoryDialog(Clone)";

        // A new guest past the main menu's opening story.
        private static GameSession AtMainMenu(string serverOptions = "")
        {
            GameSession game = new GameSession(serverOptions);
            // Starting as a guest comes before any wait, because nothing past the opening story is
            // shown until then.
            game.StartAsGuest();
            // Returns only once the menu's inventory button shows, so callers can click it
            // straight away.
            game.WaitFor("MainMenuDialog(Clone)/inventoryButton");
            return game;
        }

        // The same, with a full long-sword deck (ls-05 and ls-06 kept as starter cards) and ls-09 beside it in the collection.
        private static GameSession WithAFullDeck(string folder)
        {
            // ServerData hands the callback the game data and the new player's template, and
            // returns the server options that AtMainMenu passes on.
            return AtMainMenu(GameSession.ServerData(folder, (gameData, template) =>
            {
                // Only the two cards whose id is ls-05 or ls-06 get init_card set to "ls"; every
                // other card in the game data is left as it was.
                foreach (JToken card in gameData["cards"].Where(card => (string)card["id"] == "ls-05" || (string)card["id"] == "ls-06"))
                {
                    card["init_card"] = "ls";
                }
            }));
        }

        /// <summary>
        /// Reads the text of the first element whose dumped line has the path followed by two
        /// spaces and text "...". For example, the line `InventoryDialog(Clone)/staminaAverageText
        /// text "3"` gives "3". Regex.Escape makes the parentheses and brackets of "(Clone)[1]"
        /// match literally. The path is not anchored, so a short suffix such as
        /// "ls-01/cardNameText" matches under any parent. The capture stops at the first quote. A
        /// missing path fails the test with "not shown" instead of returning an empty string.
        /// </summary>
        private static string Text(string screen, string path)
        {
            Match match = Regex.Match(screen, Regex.Escape(path) + "  text \"([^\"]*)\"");
            Assert.True(match.Success, path + " not shown");
            return match.Groups[1].Value;
        }

        [Fact]
        public void TheInventoryShowsTheActivePresetsGearDeckAndStatsAndClosesBackToTheMenu()
        {
            // A player who holds no sword-and-shield card.
            string folder = Path.Combine(Path.GetTempPath(), "hope-cards-" + Guid.NewGuid().ToString("N"));
            // The callback keeps only the template cards whose card_code does not start with
            // "ss-". As a result, the Sword and Shield deck checked below is empty.
            using (GameSession game = AtMainMenu(GameSession.ServerData(folder, (gameData, template) =>
                template["cards"] = new JArray(template["cards"].Where(card => !((string)card["card_code"]).StartsWith("ss-"))))))
            {
                game.Click("inventoryButton");
                // Waiting for "  text" after the path ensures the stamina value has been written,
                // not just the element created.
                string screen = game.WaitFor(Inventory + "/staminaAverageText  text");
                // The expected values come from the client's active preset, not from fixed
                // numbers, so the check holds whatever that deck is.
                var preset = CurrentPlayer.CardManager.GetPreset(CurrentPlayer.PresetManager.ActivePresetID);
                Assert.Equal(preset.GetAverageStamina().ToString(), Text(screen, Inventory + "/staminaAverageText"));
                // Both sides are sorted as strings, so the check does not depend on which holder
                // shows which card. The holder indices run from 1 to the deck's card count.
                Assert.Equal(preset.Cards.Select(c => c.GetGameData().StaminaCost.ToString()).OrderBy(s => s),
                    Enumerable.Range(1, preset.Cards.Count).Select(i => Text(screen, Inventory + $"/presetPanel/cardHolderPrefab(Clone)[{i}]/staminaText")).OrderBy(s => s));
                // The first holder of the left gear column shows level 1.
                Assert.Equal("1", Text(screen, Inventory + "/avatarEquipmentLeftColumn/equipmentHolderPrefab(Clone)[1]/levelCaption"));
                // Only positivity is checked here; the exact HP and ATK values are compared with
                // the gear in the last test.
                Assert.True(int.Parse(Text(screen, Inventory + "/statsPanel/hpStat/statValueText")) > 0);
                Assert.True(int.Parse(Text(screen, Inventory + "/statsPanel/atkStat/statValueText")) > 0);
                // Each stat's label names its stat (EquipmentStatHolder labels it by its type).
                Assert.Equal(new[] { "HEALTH", "ATK", "DEF" }, new[] { "hp", "atk", "def" }.Select(stat => Text(screen, Inventory + $"/statsPanel/{stat}Stat/statLabel")));
                // The deck's, gear's and perks' templates are prefabs of their own: no blank copy shows.
                Assert.DoesNotMatch(@"/\w*[Pp]refab[/\s]", screen);

                // The empty Sword and Shield deck's slots show no card's level, copies or type icon.
                game.Click(Inventory + "/presetTypeTogglesPanel/ssPresetToggle");
                // The empty-slot text in the first holder shows that the Sword and Shield deck is
                // now displayed and holds no card.
                screen = game.WaitFor(Inventory + "/presetPanel/cardHolderPrefab(Clone)[1]/emptySlotText");
                // \d covers one-digit slot indices. The check fails if any element named
                // levelText, amountProgressText or cardTypeIcon shows under those slots.
                Assert.DoesNotMatch(@"presetPanel/cardHolderPrefab\(Clone\)\[\d\]/\S*(levelText|amountProgressText|cardTypeIcon)", screen);

                game.Click(Inventory + "/backButton");
                // The second lets the inventory's closing play out before the menu's dump is taken
                // and checked for the dialog.
                game.Run(1f);
                Assert.DoesNotContain(Inventory, game.WaitFor("MainMenuDialog(Clone)/inventoryButton"));
            }
            // Deleted after the using block, once the session no longer uses the folder; true
            // removes its contents too.
            Directory.Delete(folder, true);
        }

        private static string Sent(GameSession game, string action)
        {
            // Takes the last line carrying "-> " and the quoted action name. The closing quote
            // after the name keeps, for example, "upload_preset" from matching a longer action
            // that starts with it. Returns null when no such line exists, which the tests check
            // with Assert.Null.
            return game.ServerLog.Split('\n').LastOrDefault(line => line.Contains("-> {\"action\":\"" + action + "\""));
        }

        // The last request of the action, once the server's log has one.
        private static string WaitSent(GameSession game, string action)
        {
            // WaitForServer takes a pattern, so the action text is escaped. Sent then returns the
            // latest matching line, which may be later than the one awaited.
            game.WaitForServer(Regex.Escape("-> {\"action\":\"" + action + "\""));
            return Sent(game, action);
        }

        [Fact]
        public void ACollectionCardSwappedIntoTheDeckIsUploadedAndItsNewMarkCleared()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hope-cards-" + Guid.NewGuid().ToString("N"));
            using (GameSession game = WithAFullDeck(folder))
            {
                game.Click("inventoryButton");
                game.WaitFor(Inventory + "/staminaAverageText");
                // The first deck slot opens the card collection, CardInventoryDialog.
                game.Click(Inventory + "/presetPanel/cardHolderPrefab(Clone)[1]");
                // The card's button line shows that the collection's rows have been filled before
                // the sort button is awaited and the card clicked.
                game.WaitFor("CardInventoryDialog(Clone)/renderController/scrollRect/Whirling Strike (Long Sword)  button");
                // Once the collection's cards have shown, its sort button shows.
                game.WaitFor("CardInventoryDialog(Clone)/sortButtonContainer");
                game.Click("CardInventoryDialog(Clone)/renderController/scrollRect/Whirling Strike (Long Sword)");
                // Clicking the Whirling Strike row opens the details dialog of ls-09.
                game.WaitFor("ls-09/cardNameText");
                // Adding the card opens CardEquipDialog, which shows an instruction and the deck's
                // slots; the next click puts ls-09 in the second slot.
                game.Click("ls-09/addCardButton");
                game.WaitFor("CardEquipDialog(Clone)/instructionText");
                game.Click("CardEquipDialog(Clone)/cardPresetPanel/cardHolderPrefab(Clone)[2]");
                game.Click("CardInventoryDialog(Clone)/topBarPlaceholder/TopBar(Clone)/backButton");
                // Two seconds after leaving the collection gives the client time to send the deck
                // upload and the seen mark.
                game.Run(2f);

                // Checks the client's model first: preset 1 now holds ls-09. The two server
                // requests and the cleared new mark are checked after.
                Assert.Contains(CurrentPlayer.CardManager.GetPreset(1).Cards, card => card.GameDataID == "ls-09");
                Assert.Contains("ls-09", WaitSent(game, "upload_preset"));
                Assert.Contains("ls-09", WaitSent(game, "mark_card_seen"));
                // First throws if ls-09 is missing from the collection, so this also checks that
                // the card stayed in the inventory.
                Assert.False(CurrentPlayer.CardManager.Inventory.GetCards().First(card => card.GameDataID == "ls-09").IsNew);
            }
            Directory.Delete(folder, true);
        }

        // The card holder in the collection's deck panel whose child (a path below the holder) shows the text.
        private static string DeckCard(string screen, string childText)
        {
            // Takes the first dump line under the collection's deck panel that contains "/" plus
            // the child text. Trim drops the dump's indentation. First throws if no holder
            // matches. For example, a line ending in
            // `cardHolderPrefab(Clone)[3]/levelPanel/amountProgressText  text "3/2"`, with that
            // child text, gives the path up to "[3]".
            string line = screen.Split('\n').First(l => l.Contains("CardInventoryDialog(Clone)/presetPanel/") && l.Contains("/" + childText)).Trim();
            // Cuts the line at the child text, which leaves the holder's own path to click.
            return line.Substring(0, line.IndexOf("/" + childText));
        }

        /// <summary>
        /// The child text may include the shown value, so a card can be chosen by what it shows,
        /// such as a 3/2 copies counter or a stamina of 5, whatever its slot.
        /// </summary>
        private static void OpenDeckCard(GameSession game, string childText)
        {
            game.Click("inventoryButton");
            game.WaitFor(Inventory + "/staminaAverageText");
            game.Click(Inventory + "/presetPanel/cardHolderPrefab(Clone)[1]");
            // Waiting for presetInfoPanel ensures the deck panel's holders are in the dump before
            // DeckCard searches it.
            game.Click(DeckCard(game.WaitFor("CardInventoryDialog(Clone)/presetInfoPanel"), childText));
        }

        [Fact]
        public void AnUpgradeSpendsCurrencyRaisesTheLevelAndShowsThePopupsAndWithoutCurrencyOnlyThePrompt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hope-cards-" + Guid.NewGuid().ToString("N"));
            using (GameSession game = WithAFullDeck(folder))
            {
                // The deck card whose copies read 3/2 is the one whose ls-01 details appear next.
                OpenDeckCard(game, "levelPanel/amountProgressText  text \"3/2\"");
                game.WaitFor("ls-01/upgradeButton");
                game.Click("ls-01/upgradeButton");
                // Waiting on a price of 5 checks the dialog's cost before paying, and keeps the
                // dialog's dump for the colour check.
                string upgrade = game.WaitFor("CardUpgradeDialog(Clone)/priceText  text \"5\"");
                game.Click("CardUpgradeDialog(Clone)/upgradeButton");
                // The success popup's okay button shows once the upgrade has gone through; this
                // dump is checked with the dialog's.
                string upgraded = game.WaitFor("cardSuccessUpgradePopupPrefab(Clone)/okayButton");
                // The dialog's and the popup's highlighted values carry the highlight's colour code.
                Assert.DoesNotContain("<color=#>", upgrade + upgraded);
                Assert.Contains("ls-01", WaitSent(game, "upgrade_card"));
                // 995 is the starting 1000 soft currency less the price of 5 shown in the dialog.
                // The same starting figure gives 1010 after the sale and 990 after the enhancement
                // in later tests.
                Assert.Equal(995, CurrentPlayer.Profile.SoftCurrency);
                var strike = CurrentPlayer.CardManager.Inventory.GetCards().First(card => card.GameDataID == "ls-01");
                // The card's level went from 1 to 2; the description checks below use this level.
                Assert.Equal(2, strike.Level);
                // The details and the popup show the damage at the new level (param A, 1.5 + 0.1 a level, as a percent).
                string damage = $">{strike.GetGameData().GetParamsAtLevel<GameDataCardAttackParams>(strike.Level).Damage * 100}%<";
                Assert.Contains(damage, Text(upgraded, "ls-01/cardDescriptionText"));
                Assert.Contains(damage, Text(upgraded, "cardSuccessUpgradePopupPrefab(Clone)/descriptionText"));
                game.Click("CardUpgradeDialog(Clone)/cardSuccessUpgradePopupPrefab(Clone)/okayButton");
                // After the popup, a level-up dialog also shows and must be closed before the
                // card's back button can be reached.
                game.WaitFor("NpcLevelUpDialog(Clone)/okButton");
                game.Click("NpcLevelUpDialog(Clone)/okButton");
                game.Click("ls-01/topBarPlaceholder/TopBar(Clone)/backButton");
                // Gives the details dialog time to close back to the collection before its deck
                // panel is searched again.
                game.Run(1.5f);

                // The legendary card costs 400: with 100 the prompt to the Bank shows and nothing is sent.
                CurrentPlayer.Profile.SetCurrencies(100, CurrentPlayer.Profile.HardCurrency);
                // The deck card showing a stamina of 5 is the one whose ls-08 details open next.
                game.Click(DeckCard(game.WaitFor("CardInventoryDialog(Clone)/presetInfoPanel"), "staminaText  text \"5\""));
                game.WaitFor("ls-08/upgradeButton");
                game.Click("ls-08/upgradeButton");
                game.WaitFor("CardUpgradeDialog(Clone)/priceText  text \"400\"");
                game.Click("CardUpgradeDialog(Clone)/upgradeButton");
                game.WaitFor("CommonModalDialog(Clone)");
                // The last upgrade_card line is still the earlier ls-01 request, so the absence of
                // "ls-08" in it shows no request was sent for this card.
                Assert.DoesNotContain("ls-08", Sent(game, "upgrade_card"));
                // The card stays at level 1 in the client's inventory.
                Assert.Equal(1, CurrentPlayer.CardManager.Inventory.GetCards().First(card => card.GameDataID == "ls-08").Level);
            }
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Path of the gear grid's cells; a cell is chosen by appending a 1-based index in
        /// brackets.
        /// </summary>
        private const string Grid = "EquipmentDialog(Clone)/gridRenderer/scrollRect/EquipmentGridRenderer";

        // The helmet tab of the gear from the inventory's helmet slot, then the info of its n-th item (rarest first).
        private static string OpenHelmet(GameSession game, int item)
        {
            game.Click("inventoryButton");
            game.WaitFor(Inventory + "/staminaAverageText");
            // The first holder of the left gear column opens the gear dialog on its helmets.
            game.Click(Inventory + "/avatarEquipmentLeftColumn/equipmentHolderPrefab(Clone)[1]");
            // Waiting for the third cell ensures at least three helmets are listed before an index
            // is clicked.
            game.WaitFor(Grid + "[3]");
            game.Click(Grid + $"[{item}]");
            // Returns the details dump, taken once their stat value shows.
            return game.WaitFor("EquipmentInfoDialog(Clone)/statValueText");
        }

        [Fact]
        public void EquippingAHelmetChangesThePresetsGearAndStatsAndIsUploaded()
        {
            using (GameSession game = AtMainMenu())
            {
                // Opens the second helmet's details.
                string info = OpenHelmet(game, 2);
                // Its details show the change against the worn DEF 7 helmet (35 to 40) in the greater colour, and its cell its own DEF 12.
                Assert.Contains("EquipmentInfoDialog(Clone)/statsPanel/defStat/comparisonStatValueText  text \"5\"", info);
                // Colour is not in the screen dump, so it is read from the Unity Text component
                // under the comparison panel's defStat.
                Assert.Equal(UnityEngine.Color.green, UnityEngine.Object.FindObjectOfType<TaltaTix.Hope.UI.Equipment.ComparisonStatsPanel>()
                    .transform.Find("defStat/statValueText").GetComponent<UnityEngine.UI.Text>().color);
                // The grid cell shows the helmet's own DEF of 12.
                Assert.Contains(Grid + "[2]/statHolder/statValueText  text \"12\"", info);
                // The first helmet with game data ar-helmet-02 is held before equipping, so
                // Assert.Same can check that this very instance fills the slot.
                PlayerEquipment helmet = CurrentPlayer.Data.Equipments.First(e => e.GameDataID == "ar-helmet-02");
                game.Click("EquipmentInfoDialog(Clone)/equipButton");
                // Waiting on a total DEF of 40 shows that the stats were recomputed with the new
                // helmet.
                string screen = game.WaitFor("EquipmentDialog(Clone)/statsPanel/defStat/statValueText  text \"40\"");
                Assert.Same(helmet, CurrentPlayer.EquipmentManager.GetEquipmentPreset(1).GetEquipmentBySlot(EquipmentSlotType.Helmet));

                // The gear list stays while the dialog shows it, past the pool's rent time.
                game.Run(10f);
                // Show takes the current dump without waiting, so the third cell must still be
                // there after ten seconds.
                Assert.Contains(Grid + "[3]", UnityEngine.Headless.UiConsole.Show());
                game.Click("EquipmentDialog(Clone)/backButton");
                game.WaitFor(Inventory + "/statsPanel/defStat/statValueText  text \"40\"");
                // The second after closing lets the upload and the seen mark be sent before the
                // log is read.
                game.Run(1f);
                // Both requests name the helmet by its database id.
                Assert.Contains(helmet.EquipmentDbId, WaitSent(game, "upload_preset"));
                Assert.Contains(helmet.EquipmentDbId, WaitSent(game, "mark_equipment_seen"));

                // Opened again, the list shows the rows the closed dialog gave back to the pool.
                game.Click(Inventory + "/avatarEquipmentLeftColumn/equipmentHolderPrefab(Clone)[1]");
                // The third cell shows again after reopening.
                game.WaitFor(Grid + "[3]");
                // One click on a slot's tab shows that slot alone: the weapon, then the helmets again.
                game.Click("EquipmentDialog(Clone)/weaponTab");
                // The weapon tab lists fewer than three cells, so the third helmet cell goes away.
                game.WaitGone(Grid + "[3]");
                game.Click("EquipmentDialog(Clone)/helmetTab");
                game.WaitFor(Grid + "[3]");
            }
        }

        [Fact]
        public void ALockedItemCannotBeSoldAndAnUnlockedOneSellsForItsValue()
        {
            using (GameSession game = AtMainMenu())
            {
                // Opens the third helmet's details.
                OpenHelmet(game, 3);
                // The spare is the last ar-helmet-01 in the player's gear list.
                PlayerEquipment spare = CurrentPlayer.Data.Equipments.Last(e => e.GameDataID == "ar-helmet-01");
                game.Click("EquipmentInfoDialog(Clone)/lockButton");
                // Once locked, the sell button is replaced by sellButtonDisabled, which still
                // takes a click.
                game.WaitFor("EquipmentInfoDialog(Clone)/sellButtonDisabled  button");
                game.Click("EquipmentInfoDialog(Clone)/sellButtonDisabled");
                // Clicking the disabled button shows a modal that explains the lock instead of a
                // sale prompt.
                game.WaitFor("CommonModalDialog(Clone)/messageText  text \"This item is locked. Unlock it before you sell it.\"");
                game.Run(1f);
                Assert.Contains(spare.EquipmentDbId, WaitSent(game, "set_equipment_lock"));
                // The server got the lock request, and the client's own object is marked locked.
                Assert.True(spare.IsLocked);
                game.Click("CommonModalDialog(Clone)/yesButton");
                game.Run(1f);

                // A second click on the lock button unlocks the item, and the sell button comes
                // back.
                game.Click("EquipmentInfoDialog(Clone)/lockButton");
                game.WaitFor("EquipmentInfoDialog(Clone)/sellButton  button");
                game.Click("EquipmentInfoDialog(Clone)/sellButton");
                // The sale prompt shows the value of 10.
                game.WaitFor("CommonModalDialog(Clone)/currencyAmount  text \"10\"");
                // Nothing is sent until the prompt is confirmed.
                Assert.Null(Sent(game, "sell_equipment"));
                game.Click("CommonModalDialog(Clone)/yesButton");
                // Waits for the log's line with server_time after the action name, then gives the
                // client a second to apply it.
                game.WaitForServer("\"action\":\"sell_equipment\",\"server_time\"");
                game.Run(1f);
                Assert.Contains(spare.EquipmentDbId, WaitSent(game, "sell_equipment"));
                // The sold item is gone from the client's gear list.
                Assert.DoesNotContain(spare, CurrentPlayer.Data.Equipments);
                // 1010 is the starting 1000 plus the sale value of 10 shown in the prompt.
                Assert.Equal(1010, CurrentPlayer.Profile.SoftCurrency);
            }
        }

        [Fact]
        public void EnhancingTheWornHelmetConsumesSparesForPowerAndShowsTheBlacksmithsLevelUp()
        {
            using (GameSession game = AtMainMenu())
            {
                // Path prefix of the enhancement's selection panel, shared by the power text, the
                // spare list and the enhance button.
                const string Selection = "EnhanceEquipmentDialog(Clone)/selectionPanel/";
                // The first cell's details are those of the worn helmet, read from preset 1's
                // helmet slot on the next line.
                OpenHelmet(game, 1);
                PlayerEquipment worn = CurrentPlayer.EquipmentManager.GetEquipmentPreset(1).GetEquipmentBySlot(EquipmentSlotType.Helmet);
                // Left with its back button, the enhancement opens again from the gear's details.
                game.Click("EquipmentInfoDialog(Clone)/enhanceButton");
                // The power counter starts at 0 of 10.
                game.WaitFor(Selection + "targetEquipmentData/power  text \"0 / 10\"");
                // The second lets the enhancement dialog's opening finish before its back button
                // is clicked.
                game.Run(1f);
                game.Click("EnhanceEquipmentDialog(Clone)/backButton");
                // The dialog must be gone before the enhance button is clicked again, or the click
                // could land on the closing dialog.
                game.WaitGone("EnhanceEquipmentDialog(Clone)");
                game.Click("EquipmentInfoDialog(Clone)/enhanceButton");
                game.WaitFor(Selection + "targetEquipmentData/power  text \"0 / 10\"");
                game.Click(Selection + "equipmentEnhanceItemContents/equipmentHolderPrefab(Clone)[1]");
                game.Click(Selection + "equipmentEnhanceItemContents/equipmentHolderPrefab(Clone)[2]");
                // Two selected spares bring the power to 10 of 10.
                game.WaitFor(Selection + "targetEquipmentData/power  text \"10 / 10\"");
                // The gear count is taken right before the enhance click, so the check below
                // measures only this enhancement.
                int before = CurrentPlayer.Data.Equipments.Count;
                game.Click(Selection + "enhanceButton");
                // Enhancing keeps the level and rolls the promised range; the gear is then enhanced, with no enhance button.
                string success = game.WaitFor("EnhanceEquipmentDialog(Clone)/successPanel/statValue");
                // The level stays at 1.
                Assert.Equal("1", Text(success, "successPanel/levelValue"));
                // The new stat is checked against the whole range from 11 to 14, since the
                // enhancement rolls it; InRange includes both ends.
                Assert.InRange(int.Parse(Text(success, "successPanel/statValue")), 11, 14);
                Assert.Contains(worn.EquipmentDbId, WaitSent(game, "upgrade_equipment"));
                Assert.Equal(before - 1, CurrentPlayer.Data.Equipments.Count);
                // 990 is the starting 1000 less 10 for the enhancement.
                Assert.Equal(990, CurrentPlayer.Profile.SoftCurrency);
                game.Click("EnhanceEquipmentDialog(Clone)/successPanel/okButton");
                game.WaitFor("NpcLevelUpDialog(Clone)/okButton");
                // The second lets the level-up dialog finish opening before its okay button is
                // clicked.
                game.Run(1f);
                game.Click("NpcLevelUpDialog(Clone)/okButton");
                game.WaitGone("NpcLevelUpDialog(Clone)");
                // Waits for the disabled enhance button, then checks that no enabled one shows
                // beside it.
                Assert.DoesNotContain("EquipmentInfoDialog(Clone)/enhanceButton  button", game.WaitFor("EquipmentInfoDialog(Clone)/enhanceButtonDisabled"));

                // The gear's details close with their back button.
                game.Click("EquipmentInfoDialog(Clone)/backButton");
                // The details must be gone and the gear dialog's back button shown, which shows
                // the details closed back to the grid.
                game.WaitGone("EquipmentInfoDialog(Clone)");
                game.WaitFor("EquipmentDialog(Clone)/backButton");
            }
        }

        [Fact]
        public void ACardsDetailsShowItsNameTypeRarityStaminaAndTheDescriptionForItsLevel()
        {
            using (GameSession game = AtMainMenu())
            {
                // Opens the ls-01 details through its 3/2 copies counter in the deck.
                OpenDeckCard(game, "levelPanel/amountProgressText  text \"3/2\"");
                string screen = game.WaitFor("ls-01/cardDescriptionText");
                var card = CurrentPlayer.CardManager.Inventory.GetCards().First(c => c.GameDataID == "ls-01");
                // Text matches the path's suffix, so these reads work under whatever dialog
                // container holds the ls-01 details.
                Assert.Equal("Strike (Long Sword)", Text(screen, "ls-01/cardNameText"));
                // The description names the damage the battle deals with the card at its level (param A, 1.5 at level 1, as a percent).
                Assert.Contains($">{card.GetGameData().GetParamsAtLevel<GameDataCardAttackParams>(card.Level).Damage * 100}%<", Text(screen, "ls-01/cardDescriptionText"));
                Assert.Equal("2", Text(screen, "ls-01/cardHolderContainer/cardHolderPrefab(Clone)/staminaText"));
                Assert.Equal("Lv. 1", Text(screen, "ls-01/cardHolderContainer/cardHolderPrefab(Clone)/levelPanel/levelText"));
                Assert.Equal("3/2", Text(screen, "ls-01/cardHolderContainer/cardHolderPrefab(Clone)/levelPanel/amountProgressText"));
                // The upgrade button is shown and enabled, since the 3/2 counter means the copies
                // suffice.
                Assert.Contains("ls-01/upgradeButton  button", screen);

                // The preview plays the card's move on the avatar, again at the play button.
                var move = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetAnimationState(card.GetGameData());
                // The avatar is the container's render-to-texture renderer cast to AvatarRenderer,
                // so its animation state can be read directly.
                var avatar = (AvatarRenderer)UnityEngine.Object.FindObjectOfType<CardAvatarAnimationContainer>().GetRenderToTextureRenderer();
                game.Run(3f);
                // After three seconds, any first preview has finished and the avatar is back at
                // Idle.
                Assert.Equal(TaltaTix.Hope.Battle.AnimationState.Idle, avatar.Animation.CurrentState);
                game.Click("ls-01/cardAvatarAnimationContainer/playPreviewButton");
                // Checked straight after the click, with no Run between, so the play button must
                // switch the state at once.
                Assert.Equal(move, avatar.Animation.CurrentState);

                // Block's and Sharpen's details name the seconds that their guard and raised attack last in battle.
                string[] deck = CurrentPlayer.CardManager.GetPreset(CurrentPlayer.PresetManager.ActivePresetID).Cards.Select(c => c.GameDataID).ToArray();
                string shown = "ls-01";
                // Each pair is a card and the seconds its description must name: ls-03 names 2 and
                // ls-04 names 5.
                foreach ((string id, string seconds) in new[] { ("ls-03", "2"), ("ls-04", "5") })
                {
                    game.Click(shown + "/topBarPlaceholder/TopBar(Clone)/backButton");
                    // Waiting until the previous card's dialog path is gone keeps the next wait
                    // from matching its leftover text.
                    game.WaitGone("dialogContainer/" + shown + "/");
                    game.Click($"CardInventoryDialog(Clone)/presetPanel/cardHolderPrefab(Clone)[{Array.IndexOf(deck, id) + 1}]");
                    // The number must be closed by a colour tag and followed by " seconds".
                    Assert.Contains($">{seconds}</color> seconds", Text(game.WaitFor(id + "/cardDescriptionText"), id + "/cardDescriptionText"));
                    // The back button of the next round belongs to the card just opened.
                    shown = id;
                }

                // A card of a weapon type with no valid preset (a Sword & Shield daily offer) previews the type's default weapon.
                game.Click(shown + "/topBarPlaceholder/TopBar(Clone)/homeButton");
                game.WaitFor("MainMenuDialog(Clone)/shopButton");
                game.Click("shopButton");
                game.WaitFor("ShopDialog(Clone)/tabPanel/skillTab");
                game.Click("skillTab");
                // The regex captures the "ss-" and digits id of the daily offer whose item message
                // is in the dump once a Sword & Shield text shows.
                string offer = Regex.Match(game.WaitFor("(Sword & Shield)\""), @"dailyOfferPanel/(ss-\d+)/itemMessage").Groups[1].Value;
                game.Click("dailyOfferPanel/" + offer + "/cardContainer/cardHolderPrefab(Clone)");
                game.WaitFor(offer + "/cardDescriptionText");
                // No logged error may mention an invalid weapon id once the offer's details show.
                Assert.DoesNotContain(game.Errors, error => error.Contains("Invalid weapon ID"));
            }
        }

        [Fact]
        public void EmotesAreSetActiveOrInactiveFromTheInventoryAndPreviewed()
        {
            using (GameSession game = AtMainMenu())
            {
                // Path prefix of the emote list's row; emotes are picked by their 1-based index in
                // it.
                const string Row = "EmoteInventoryDialog(Clone)/renderController/scrollRect/emote_inventory_row/";
                game.Click("inventoryButton");
                game.WaitFor(Inventory + "/staminaAverageText");
                game.Click(Inventory + "/showEmote");
                // The second emote's name marks the list as filled.
                game.WaitFor(Row + "emoteIconUI[2]/emoteNameText  text \"Awkward bow\"");

                // The only active emote stays active.
                game.Click(Row + "emoteIconUI[1]/activeButton");
                game.Run(0.5f);
                // Half a second after the click, no deactivate request appears in the log.
                Assert.Null(Sent(game, "set_emote_deactivate"));

                game.Click(Row + "emoteIconUI[2]/activeButton");
                // The second emote's text turns to On once it is active.
                game.WaitFor(Row + "emoteIconUI[2]/activeText  text \"On\"");
                // The activation request names the second emote, EmoteFunnyAwkwardBow.
                Assert.Contains("EmoteFunnyAwkwardBow", WaitSent(game, "set_emote_active"));

                // The rows stay past the pool's rent time, and the list opened again, after the closed one's rows expired, shows them.
                game.Run(5f);
                // Show reads the dump at once, so the second emote's row must still show On after
                // five seconds.
                Assert.Contains(Row + "emoteIconUI[2]/activeText  text \"On\"", UiConsole.Show());
                game.Click("EmoteInventoryDialog(Clone)/closeButton");
                // The dialog must be gone before the eleven-second wait starts timing the closed
                // list's rows.
                game.WaitGone("EmoteInventoryDialog(Clone)");
                game.Run(11f);
                game.Click(Inventory + "/showEmote");
                game.WaitFor(Row + "emoteIconUI[2]/emoteNameText  text \"Awkward bow\"");
                // With two emotes active, turning off the first one now goes through.
                game.Click(Row + "emoteIconUI[1]/activeButton");
                game.WaitFor(Row + "emoteIconUI[1]/activeText  text \"Off\"");
                // The deactivation request names the first emote, EmoteCoolTooEasy.
                Assert.Contains("EmoteCoolTooEasy", WaitSent(game, "set_emote_deactivate"));
                // Only EmoteFunnyAwkwardBow is left active in the client's emote inventory.
                Assert.Equal(new[] { "EmoteFunnyAwkwardBow" }, CurrentPlayer.EmoteManager.Inventory.CurrentActivatedEmotes().Select(e => e.GameDataID));

                game.Click(Row + "emoteIconUI[2]/previewButton");
                game.WaitFor("EmotePreviewDialog(Clone)");
            }
        }

        // C9 through opening a loot box with a full gear inventory: the slot upgrade is offered for hard currency.
        [Fact]
        public void OpeningALootBoxWithAFullGearInventoryOffersMoreSlotsForHardCurrencyThenOpensIt()
        {
            // The server's new players hold as much gear as their inventory level allows.
            string folder = Path.Combine(Path.GetTempPath(), "hope-cards-" + Guid.NewGuid().ToString("N"));
            // The callback reads the slot capacity for the template user's inventory level from
            // gameData's inventory_slots. It then adds deep copies of the first item, with ids
            // e(count+1) up to e(capacity). For example, 4 items and a capacity of 10 add e5 to
            // e10, giving 10 items. If the template already holds that many items, nothing is
            // added.
            string data = GameSession.ServerData(folder, (gameData, template) =>
            {
                JArray gear = (JArray)template["equipment"];
                int capacity = (int)gameData["inventory_slots"][(int)template["user"]["inventory_level"]]["inventory_slot"];
                for (int i = gear.Count + 1; i <= capacity; i++)
                {
                    // DeepClone makes each copy its own object, so changing its database id leaves
                    // the first item unchanged.
                    JObject copy = (JObject)gear[0].DeepClone();
                    copy["equipment_database_id"] = "e" + i;
                    gear.Add(copy);
                }
            });
            using (GameSession game = AtMainMenu(data))
            {
                // With the gear at capacity, the client counts no free space.
                Assert.Equal(0, CurrentPlayer.EquipmentManager.GetInventoryFreeSpace());
                // The price and the number of added slots are read from the client's own data, so
                // the checks below do not hardcode them.
                var slots = CurrentPlayer.EquipmentManager.GetInventorySlotsData();
                int capacity = CurrentPlayer.EquipmentManager.GetInventoryCapacity();
                game.Click("lootBoxButton");
                // The loot box dialog shows its one box as 1/1.
                game.WaitFor("LootBoxDialog(Clone)/inventoryPanel/currentSelectIndex  text \"1/1\"");

                // Without the hard currency the offer leads to the Bank's prompt and nothing is sent.
                CurrentPlayer.Profile.SetCurrencies(CurrentPlayer.Profile.SoftCurrency, slots.HardCurrencyUpgradePrice - 1);
                game.Click("openNowButton");
                // With a full inventory, opening now offers the slot upgrade, whose prompt shows
                // the price and the slots it adds.
                string screen = game.WaitFor($"CommonModalDialog(Clone)/currencyAmount  text \"{slots.HardCurrencyUpgradePrice}\"");
                Assert.Contains($"CommonModalDialog(Clone)/messageText  text \"Add {slots.AddedSlot} gear slots?\"", screen);
                // The second lets the prompt finish opening before its yes button is clicked.
                game.Run(1f);
                game.Click("CommonModalDialog(Clone)/yesButton");
                game.WaitFor("CommonModalDialog(Clone)/titleText  text \"Not enough Gems\"");
                game.Run(1f);
                game.Click("CommonModalDialog(Clone)/noButton");
                game.Run(1f);
                // Without enough hard currency, no slot upgrade was sent.
                Assert.Null(Sent(game, "upgrade_inventory_slots"));

                // With 100 hard currency, the same offer can be paid.
                CurrentPlayer.Profile.SetCurrencies(CurrentPlayer.Profile.SoftCurrency, 100);
                game.Click("openNowButton");
                game.WaitFor("CommonModalDialog(Clone)/yesButton");
                game.Run(1f);
                game.Click("CommonModalDialog(Clone)/yesButton");
                game.WaitFor("CommonModalDialog(Clone)/titleText  text \"Inventory expanded\"");
                Assert.NotNull(WaitSent(game, "upgrade_inventory_slots"));
                // The capacity grows by exactly the added slots.
                Assert.Equal(capacity + slots.AddedSlot, CurrentPlayer.EquipmentManager.GetInventoryCapacity());
                // The menu's hard currency shows 100 less the upgrade price.
                game.WaitFor($"MainMenuDialog(Clone)/hardCurrencyButton/buttonText  text \"{100 - slots.HardCurrencyUpgradePrice}\"");
                game.Run(1f);
                // Closes the expanded modal, so the next open-now reaches the box itself.
                game.Click("CommonModalDialog(Clone)/yesButton");
                game.Run(1f);

                game.Click("openNowButton");
                // With free space, opening now goes straight to the reward dialog.
                game.WaitFor("LootBoxRewardDialog(Clone)/doneButton");
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void APresetIsValidWithFullGearAndACompatibleDeckAndTheStatsComeFromItsGear()
        {
            using (GameSession game = AtMainMenu())
            {
                // Preset 1 passes the validity check and preset 2 does not.
                Assert.True(CurrentPlayer.PresetManager.IsPresetValid(1));
                Assert.False(CurrentPlayer.PresetManager.IsPresetValid(2));
                game.Click("inventoryButton");
                string screen = game.WaitFor(Inventory + "/statsPanel/defStat/statValueText");
                // The expected DEF is the sum of the Stats of every piece of preset 1's gear
                // except the weapon.
                int armour = CurrentPlayer.EquipmentManager.GetEquipmentPreset(1).GetPlayerEquipments().Where(e => e.GetSlotType() != EquipmentSlotType.Weapon).Sum(e => e.Stats);
                // The expected ATK is the weapon slot's Stats alone.
                int weapon = CurrentPlayer.EquipmentManager.GetEquipmentPreset(1).GetEquipmentBySlot(EquipmentSlotType.Weapon).Stats;
                Assert.Equal(armour.ToString(), Text(screen, Inventory + "/statsPanel/defStat/statValueText"));
                Assert.Equal(weapon.ToString(), Text(screen, Inventory + "/statsPanel/atkStat/statValueText"));
            }
        }
    }
}
