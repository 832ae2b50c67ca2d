using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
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
            game.Launch();
            game.WaitFor("TitleDialog(Clone)/loginGroup");
            game.Click("startGameButton");
            game.WaitFor("StorytellingDialog(Clone)/skipButton");
            game.Click("skipButton");
            game.WaitFor("MainMenuDialog(Clone)/lootBoxButton");
        }

        [Fact]
        public void AnOwnedLootBoxOpensAndItsRewardsAreInTheInventory()
        {
            using (GameSession game = new GameSession())
            {
                EnterMenu(game);
                game.Click("lootBoxButton");
                game.WaitFor("LootBoxDialog(Clone)/currentSelectIndex  text \"1/1\"");
                int equipment = CurrentPlayer.Data.Equipments.Count;
                game.Click("openNowButton");
                string screen = game.WaitFor("LootBoxRewardDialog(Clone)/doneButton");

                Assert.Contains("\"action\":\"open_loot_box\"", game.ServerLog);
                Assert.Empty(LootBoxManager.Instance.PlayerLootBoxes);
                Assert.Equal(equipment + 1, CurrentPlayer.Data.Equipments.Count);
                Assert.Contains("EquipmentHolder(Clone)", screen);
                Assert.Contains("CardHolder(Clone)", screen);
            }
        }
    }
}
