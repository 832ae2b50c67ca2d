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
    }
}
