using System.Text.RegularExpressions;
using TaltaTix.Utilities;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Jobs U1 (combat tutorial and character creation) and U2 (the menu side of the quest tutorials) from the start
    // against the server stand-in.
    [Collection("Engine")]
    public class TutorialTests
    {
        private const string Cards = "BattleDialog(Clone)/PlayerCardPanel/cardHolderPrefab(Clone)";
        private const string Highlighted = "TutorialPanel(Clone)/cardHolderPrefab(Clone)";

        // A click as the start delivers it: in the next frame's Update phase, so a battle the tutorial paused has been
        // resumed by then.
        public static void Press(GameSession game, string path)
        {
            string result = null;
            Engine.QueueInput(() => result = UiConsole.Click(path));
            game.Run(0.2f);
            Assert.StartsWith("clicked", result);
        }

        // Plays the first playable card every half second until the screen shows the text.
        private static void FightUntil(GameSession game, string text)
        {
            string screen = UiConsole.Show();
            for (int i = 0; i < 800 && !screen.Contains(text); i++)
            {
                Match playable = Regex.Match(screen, Regex.Escape(Cards) + @"\[(\d)\]  button\n");
                if (playable.Success)
                {
                    Press(game, Cards + "[" + playable.Groups[1].Value + "]");
                }
                game.Run(0.3f);
                screen = UiConsole.Show();
            }
            Assert.Contains(text, screen);
        }

        [Fact]
        public void ANewPlayerFightsTheCombatTutorialCreatesTheCharacterAndResumesFromItsCheckpoint()
        {
            using (GameSession game = new GameSession("--skip_tutorials none"))
            {
                // The scripted fight against the minion: each card is explained, then played when tapped.
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                game.WaitFor("BattleDialog(Clone)/opponentPanel/playerName  text \"Sparring Dummy 1\"", 60f);
                game.WaitFor("TutorialPanel(Clone)/title  text \"Your cards\"");
                Assert.Contains("\"tutorial_set\":\"combat_tutorial\"", game.ServerLog);
                Press(game, "TutorialPanel(Clone)/nextButton");
                game.WaitFor("text \"Tap Flurry to attack.\"");
                Press(game, Highlighted);
                game.WaitFor("text \"Cards cost stamina; it fills up over time.\"");
                Press(game, "TutorialPanel(Clone)/nextButton");
                game.WaitFor("text \"He leaps at you. Tap Block.\"");
                Press(game, Highlighted);
                game.WaitFor("text \"A quick strike comes. Tap Parry.\"");
                Press(game, Highlighted);
                game.WaitFor("text \"Now beat him with your own moves.\"");
                Press(game, "TutorialPanel(Clone)/nextButton");
                FightUntil(game, "RoundResultDialog(Clone)");
                for (int i = 0; i < 50 && !game.ServerLog.Contains("start_combatTutorial"); i++)
                {
                    game.Run(0.2f);
                }
                Assert.Contains("\"checkpoint_id\":\"start_combatTutorial\"", game.ServerLog);

                // A restart resumes at the second round, the first counted as won; then the character is created for free.
                Engine.Reset();
                Singleton.ClearAllSingleton();
                game.Launch();
                game.WaitFor("BattleDialog(Clone)/opponentPanel/playerName  text \"Sparring Dummy 1\"", 60f);
                FightUntil(game, "CharacterShopPanel(Clone)/nameInput");
                Assert.Contains("\"checkpoint_id\":\"complete_combatTutorial\"", game.ServerLog);
                Press(game, "editNameButton");
                UiConsole.Type("CharacterShopPanel(Clone)/nameInput", "Hero");
                Press(game, "createFreeButton");
                Press(game, "CommonModalDialog(Clone)/yesButton");
                game.WaitFor("CutScenesPlayerDialog(Clone)/skipButton");
                Assert.Contains("\"action\":\"change_character_appearance\"", game.ServerLog);
                Assert.Contains("\"checkpoint_id\":\"complete_characterCreation\"", game.ServerLog);
                Press(game, "skipButton");
                game.WaitFor("playerProfilePanel/playerName  text \"Hero\"");
                game.WaitFor("StorytellingDialog(Clone)/panelLeft/description  text \"Welcome to the arena, fighter.\"");
            }
        }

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
