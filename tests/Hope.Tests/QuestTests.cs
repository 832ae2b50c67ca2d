using Xunit;

namespace Hope.Tests
{
    // Jobs Q1..Q8 (quests, daily free loot box, achievements) from the start against the server stand-in.
    [Collection("Engine")]
    public class QuestTests
    {
        private const string Slot2 = "QuestDialog(Clone)/questElementContainer/Slot: 02 | QuestDBID: q-win-3";

        // A new guest at the main menu, the quest tutorial's storytelling skipped.
        private static void NewPlayerAtMenu(GameSession game)
        {
            game.Launch();
            game.WaitFor("TitleDialog(Clone)/loginGroup");
            game.Click("startGameButton");
            game.WaitFor("StorytellingDialog(Clone)/skipButton");
            game.Click("skipButton");
            game.WaitFor("MainMenuDialog(Clone)/questButton");
        }

        [Fact]
        public void TheQuestDialogListsTheQuestsWithProgressAndMarksThemSeen()
        {
            using (GameSession game = new GameSession())
            {
                NewPlayerAtMenu(game);
                game.Click("questButton");
                game.WaitFor(Slot2 + "/mainContainerController/descriptionText  text \"Reach 3 to finish.\"");
                game.WaitFor(Slot2 + "/progressBarController/progressText  text \"0/3\"");
                Assert.Contains("\"action\":\"mark_quest_seen\"", game.ServerLog);
            }
        }
    }
}
