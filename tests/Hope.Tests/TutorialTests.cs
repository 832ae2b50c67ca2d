using TaltaTix.Utilities;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Job U2 (the menu side of the quest tutorials) from the start against the server stand-in.
    [Collection("Engine")]
    public class TutorialTests
    {
        [Fact]
        public void TheQuestTutorialLeadsToTheQuestsAndResumesFromItsCheckpoint()
        {
            using (GameSession game = new GameSession())
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                game.WaitFor("StorytellingDialog(Clone)/panelLeft/description  text \"Welcome to the arena, fighter.\"");
                game.Run(1f);
                game.Click("nextButton");
                game.WaitFor("panelLeft/description  text \"Quests bring you rewards.\"");
                game.Click("nextButton");
                game.WaitFor("panelRight/description  text \"Come to me for cards.\"");
                game.Click("nextButton");
                game.WaitFor("MainMenuDialog(Clone)/TutorialPanel(Clone)/questButton");
                game.Click("TutorialPanel(Clone)/questButton");
                game.WaitFor("QuestDialog(Clone)/TutorialPanel(Clone)");
                game.WaitFor("description  text \"tutorial/storytelling/story-alysha-quest-screen\"");
                Assert.Contains("\"action\":\"create_tutorial_set\"", game.ServerLog);
                Assert.Contains("\"checkpoint_id\":\"action_questButtonPress1\"", game.ServerLog);

                Engine.Reset();
                Singleton.ClearAllSingleton();
                game.Launch();
                game.WaitFor("MainMenuDialog(Clone)/questButton");
                game.Run(3f);
                Assert.DoesNotContain("Welcome to the arena", UiConsole.Show());
                game.Click("questButton");
                game.WaitFor("description  text \"tutorial/storytelling/story-alysha-quest-screen\"");
            }
        }
    }
}
