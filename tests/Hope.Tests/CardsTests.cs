using System.Linq;
using System.Text.RegularExpressions;
using TaltaTix.Hope.PlayerManagement;
using Xunit;

namespace Hope.Tests
{
    // Jobs C1..C10: inventory, cards, equipment and emotes, played from the start against the server stand-in.
    [Collection("Engine")]
    public class CardsTests
    {
        private const string Inventory = "InventoryDialog(Clone)";

        // A new guest past the main menu's opening story.
        private static GameSession AtMainMenu()
        {
            GameSession game = new GameSession();
            game.Launch();
            game.WaitFor("TitleDialog(Clone)/loginGroup");
            game.Click("startGameButton");
            game.WaitFor("StorytellingDialog(Clone)/skipButton");
            game.Click("skipButton");
            game.WaitFor("MainMenuDialog(Clone)/inventoryButton");
            return game;
        }

        private static string Text(string screen, string path)
        {
            Match match = Regex.Match(screen, Regex.Escape(path) + "  text \"([^\"]*)\"");
            Assert.True(match.Success, path + " not shown");
            return match.Groups[1].Value;
        }

        [Fact]
        public void TheInventoryShowsTheActivePresetsGearDeckAndStatsAndClosesBackToTheMenu()
        {
            using (GameSession game = AtMainMenu())
            {
                game.Click("inventoryButton");
                string screen = game.WaitFor(Inventory + "/staminaAverageText  text");
                var preset = CurrentPlayer.CardManager.GetPreset(CurrentPlayer.PresetManager.ActivePresetID);
                Assert.Equal(preset.GetAverageStamina().ToString(), Text(screen, Inventory + "/staminaAverageText"));
                Assert.Equal(preset.Cards.Select(c => c.GetGameData().StaminaCost.ToString()).OrderBy(s => s),
                    Enumerable.Range(1, preset.Cards.Count).Select(i => Text(screen, Inventory + $"/presetPanel/cardHolderPrefab(Clone)[{i}]/staminaText")).OrderBy(s => s));
                Assert.Equal("1", Text(screen, Inventory + "/avatarEquipmentLeftColumn/equipmentHolderPrefab(Clone)[1]/levelCaption"));
                Assert.True(int.Parse(Text(screen, Inventory + "/statsPanel/hpStat/statValueText")) > 0);
                Assert.True(int.Parse(Text(screen, Inventory + "/statsPanel/atkStat/statValueText")) > 0);

                game.Click(Inventory + "/backButton");
                game.Run(1f);
                Assert.DoesNotContain(Inventory, game.WaitFor("MainMenuDialog(Clone)/inventoryButton"));
            }
        }

        private static string Sent(GameSession game, string action)
        {
            return game.ServerLog.Split('\n').LastOrDefault(line => line.Contains("-> {\"action\":\"" + action + "\""));
        }

        [Fact]
        public void ACollectionCardSwappedIntoTheDeckIsUploadedAndItsNewMarkCleared()
        {
            using (GameSession game = AtMainMenu())
            {
                game.Click("inventoryButton");
                game.WaitFor(Inventory + "/staminaAverageText");
                game.Click(Inventory + "/presetPanel/cardHolderPrefab(Clone)[1]");
                game.WaitFor("CardInventoryDialog(Clone)/renderController/scrollRect/card/ls-09/name  button");
                game.Click("CardInventoryDialog(Clone)/renderController/scrollRect/card/ls-09/name");
                game.WaitFor("ls-09/cardNameText");
                game.Click("ls-09/addCardButton");
                game.WaitFor("CardEquipDialog(Clone)/instructionText");
                game.Click("CardEquipDialog(Clone)/cardPresetPanel/cardHolderPrefab(Clone)[2]");
                game.Click("CardInventoryDialog(Clone)/topBarPlaceholder/TopBar(Clone)/backButton");
                game.Run(2f);

                Assert.Contains(CurrentPlayer.CardManager.GetPreset(1).Cards, card => card.GameDataID == "ls-09");
                Assert.Contains("ls-09", Sent(game, "upload_preset"));
                Assert.Contains("ls-09", Sent(game, "mark_card_seen"));
                Assert.False(CurrentPlayer.CardManager.Inventory.GetCards().First(card => card.GameDataID == "ls-09").IsNew);
            }
        }

        // The card holder in the collection's deck panel whose child shows the text.
        private static string DeckCard(string screen, string childText)
        {
            string line = screen.Split('\n').First(l => l.Contains("CardInventoryDialog(Clone)/presetPanel/") && l.Contains(childText)).Trim();
            return line.Substring(0, line.LastIndexOf('/', line.IndexOf("  ")));
        }

        private static void OpenDeckCard(GameSession game, string childText)
        {
            game.Click("inventoryButton");
            game.WaitFor(Inventory + "/staminaAverageText");
            game.Click(Inventory + "/presetPanel/cardHolderPrefab(Clone)[1]");
            game.Click(DeckCard(game.WaitFor("CardInventoryDialog(Clone)/presetInfoPanel"), childText));
        }

        [Fact]
        public void AnUpgradeSpendsCurrencyRaisesTheLevelAndShowsThePopupsAndWithoutCurrencyOnlyThePrompt()
        {
            using (GameSession game = AtMainMenu())
            {
                OpenDeckCard(game, "amountProgressText  text \"3/2\"");
                game.WaitFor("ls-01/upgradeButton");
                game.Click("ls-01/upgradeButton");
                game.WaitFor("CardUpgradeDialog(Clone)/priceText  text \"5\"");
                game.Click("CardUpgradeDialog(Clone)/upgradeButton");
                game.WaitFor("cardSuccessUpgradePopupPrefab(Clone)/okayButton");
                Assert.Contains("ls-01", Sent(game, "upgrade_card"));
                Assert.Equal(995, CurrentPlayer.Profile.SoftCurrency);
                Assert.Equal(2, CurrentPlayer.CardManager.Inventory.GetCards().First(card => card.GameDataID == "ls-01").Level);
                game.Click("CardUpgradeDialog(Clone)/cardSuccessUpgradePopupPrefab(Clone)/okayButton");
                game.WaitFor("NpcLevelUpDialog(Clone)/okButton");
                game.Click("NpcLevelUpDialog(Clone)/okButton");
                game.Click("ls-01/topBarPlaceholder/TopBar(Clone)/backButton");
                game.Run(1.5f);

                // The legendary card costs 400: with 100 the prompt to the Bank shows and nothing is sent.
                CurrentPlayer.Profile.SetCurrencies(100, CurrentPlayer.Profile.HardCurrency);
                game.Click(DeckCard(game.WaitFor("CardInventoryDialog(Clone)/presetInfoPanel"), "staminaText  text \"5\""));
                game.WaitFor("ls-08/upgradeButton");
                game.Click("ls-08/upgradeButton");
                game.WaitFor("CardUpgradeDialog(Clone)/priceText  text \"400\"");
                game.Click("CardUpgradeDialog(Clone)/upgradeButton");
                game.WaitFor("CommonModalDialog(Clone)");
                Assert.DoesNotContain("ls-08", Sent(game, "upgrade_card"));
                Assert.Equal(1, CurrentPlayer.CardManager.Inventory.GetCards().First(card => card.GameDataID == "ls-08").Level);
            }
        }
    }
}
