using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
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
                WaitForCheckpoint(game, "start_combatTutorial");

                // A restart resumes at the second round, the first counted as won; then the character is created for free.
                Restart(game);
                game.WaitFor("BattleDialog(Clone)/opponentPanel/playerName  text \"Sparring Dummy 1\"", 60f);
                FightUntil(game, "CharacterShopPanel(Clone)/nameInput");
                WaitForCheckpoint(game, "complete_combatTutorial");
                Press(game, "editNameButton");
                UiConsole.Type("CharacterShopPanel(Clone)/nameInput", "Hero");
                Press(game, "createFreeButton");
                Press(game, "CommonModalDialog(Clone)/yesButton");
                game.WaitFor("CutScenesPlayerDialog(Clone)/skipButton");
                WaitForCheckpoint(game, "complete_characterCreation");
                Assert.Contains("\"action\":\"change_character_appearance\"", game.ServerLog);
                Press(game, "skipButton");
                game.WaitFor("playerProfilePanel/playerName  text \"Hero\"");
                game.WaitFor("StorytellingDialog(Clone)/panelLeft/description  text \"Welcome to the arena, fighter.\"");
            }
        }

        // Clicks the object once the screen shows it.
        private static void PressWhenShown(GameSession game, string path)
        {
            game.WaitFor(path);
            Press(game, path);
        }

        // Runs the game until the server has answered the checkpoint's save.
        private static void WaitForCheckpoint(GameSession game, string checkpoint)
        {
            game.WaitForServer("\"checkpoint_id\":\"" + checkpoint + "\"");
        }

        private static void Restart(GameSession game)
        {
            Engine.Reset();
            Singleton.ClearAllSingleton();
            game.Launch();
        }

        [Fact]
        public void AfterTheQuestTutorialsTheCardUpgradeAndTheUnlockedFeaturesAreShownAndResumed()
        {
            string saves = Path.Combine(Path.GetTempPath(), "hope-tutorial-" + Guid.NewGuid().ToString("N"));
            string options = "--skip_tutorials combat_tutorial,tutorial_quest_1,tutorial_quest_2 --save_dir " + saves;
            using (GameSession game = new GameSession(options))
            {
                // U3: a spare copy of the first card leads from the inventory button to its upgrade.
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                game.WaitFor("MainMenuDialog(Clone)/TutorialPanel(Clone)/inventoryButton");
                Press(game, "TutorialPanel(Clone)/inventoryButton");
                game.WaitFor("text \"Spare copies of a card make it stronger. Let's upgrade one.\"");
                Press(game, "InventoryDialog(Clone)/TutorialPanel(Clone)/nextButton");
                Press(game, "InventoryDialog(Clone)/presetPanel/cardHolderPrefab(Clone)[1]");
                game.WaitFor("CardInventoryDialog(Clone)/TutorialPanel(Clone)/cardHolderPrefab(Clone)");
                Press(game, "CardInventoryDialog(Clone)/TutorialPanel(Clone)/cardHolderPrefab(Clone)");
                game.WaitFor("ls-01/TutorialPanel(Clone)/upgradeButton");
                WaitForCheckpoint(game, "action_cardSelect");

                // A restart reopens the card's page at the upgrade button; the upgrade is confirmed and sent.
                Restart(game);
                game.WaitFor("ls-01/TutorialPanel(Clone)/upgradeButton");
                Press(game, "ls-01/TutorialPanel(Clone)/upgradeButton");
                game.WaitFor("CardUpgradeDialog(Clone)/TutorialPanel(Clone)/upgradeButton");
                Press(game, "CardUpgradeDialog(Clone)/TutorialPanel(Clone)/upgradeButton");
                WaitForCheckpoint(game, "action_cardUpgradeConfirm");
                Assert.Contains("\"action\":\"upgrade_card\"", game.ServerLog);

                // U4: at the next start the new weapon type and then the clans are highlighted, each saved when tapped.
                Restart(game);
                game.WaitFor("text \"You can fight with sword and shield now. Tap it.\"");
                Assert.DoesNotContain("Spare copies", UiConsole.Show());
                Press(game, "TutorialPanel(Clone)/ssPresetToggle");
                WaitForCheckpoint(game, "action_tapAnywhere2");
                game.WaitFor("text \"Clans are open to you. Tap to find one.\"");
                Press(game, "TutorialPanel(Clone)/clanButton");
                game.WaitFor("ClansSearchDialog(Clone)");
                WaitForCheckpoint(game, "action_tapAnywhere3");

                // Once the player's rating reaches the second rank, the rank-up set runs its one (empty) step and saves it.
                game.StopServer();
                string file = Path.Combine(saves, "players.json");
                JObject save = JObject.Parse(File.ReadAllText(file));
                ((JObject)save["players"]).Properties().Single().Value["user"]["pvp_rating"] = 100;
                File.WriteAllText(file, save.ToString());
                game.StartServer(options);
                Restart(game);
                WaitForCheckpoint(game, "start_rankUpDialog");
                Assert.Contains("\"tutorial_set\":\"pvp_rank_up\"", game.ServerLog);
            }
            Directory.Delete(saves, true);
        }

        // A new guest whose long sword has fewer cards than a deck holds, so that the quest's battle is against the AI.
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
                game.WaitFor("description  text \"These are your quests. Finish them to earn XP and rewards.\"");
                Assert.Contains("\"action\":\"create_tutorial_set\"", game.ServerLog);
                WaitForCheckpoint(game, "action_questButtonPress1");

                Engine.Reset();
                Singleton.ClearAllSingleton();
                game.Launch();
                game.WaitFor("/questButton  button");
                game.Run(3f);
                Assert.DoesNotContain("Welcome to the arena", UiConsole.Show());
                game.Click("questButton");
                game.WaitFor("description  text \"These are your quests. Finish them to earn XP and rewards.\"");

                // The tutorial quest's battle is won; the quest is claimed for its XP and its loot box opened, which ends the set.
                game.Run(1f);
                game.Click("nextButton");
                PressWhenShown(game, "QuestDialog(Clone)/TutorialPanel(Clone)/mainButton");
                game.WaitFor("BattleDialog(Clone)/opponentPanel/playerName  text \"Sparring Dummy 1\"", 60f);
                FightUntil(game, "BattleResultDialog(Clone)/resultNextButton");
                Assert.DoesNotContain("\"action\":\"enqueue_pvp_match\"", game.ServerLog);
                Press(game, "resultNextButton");
                game.WaitFor("MainMenuDialog(Clone)/TutorialPanel(Clone)/title  text \"CLAIM REWARDS!\"", 60f);
                Press(game, "TutorialPanel(Clone)/questButton");
                game.WaitFor("QuestDialog(Clone)/TutorialPanel(Clone)/mainButton/buttonText  text \"Claim\"");
                PressWhenShown(game, "QuestDialog(Clone)/TutorialPanel(Clone)/mainButton");
                game.WaitFor("QuestClaimXPRewardDialog(Clone)");
                PressWhenShown(game, "ReceivedLootBoxDialog(Clone)/TutorialPanel(Clone)/openNowButton");
                PressWhenShown(game, "LootBoxRewardDialog(Clone)/TutorialPanel(Clone)/doneButton");
                WaitForCheckpoint(game, "openLootBox_TQ-LB-00");

                // Back at the menu the second quest tutorial starts; on the quest screen it shows the searching event quest that
                // the first one's end gave, free to finish now. After it the quest shows the price of its time left, and finishing
                // the tutorial's quest stays free.
                game.WaitForServer("TUTORIAL_FINISHED_QUESTS");
                PressWhenShown(game, "QuestDialog(Clone)/prefabPlaceholder/TopBar(Clone)/backButton");
                game.WaitGone("QuestDialog(Clone)");
                game.WaitForServer("\"action\":\"create_tutorial_set\",\"params\":\\{[^}]*\"tutorial_set\":\"tutorial_quest_2\"");
                Press(game, "MainMenuDialog(Clone)/questButton");
                game.WaitFor("QuestDialog(Clone)/TutorialPanel(Clone)/title  text \"Searching for a quest\"");
                Assert.Matches(@"TutorialPanel\(Clone\)/Slot: 0\d \| QuestDBID: q-tut-01/mainContainerController/waitingText  text ""Searching for a quest...""",
                    game.WaitFor("QuestDialog(Clone)/TutorialPanel(Clone)/mainButton/buttonText  text \"0\""));
                Press(game, "QuestDialog(Clone)/TutorialPanel(Clone)/nextButton");
                WaitForCheckpoint(game, "start_tutorialText_findingQuest");
                string quest = Regex.Match(game.WaitFor("QuestDBID: q-tut-01/mainButton/buttonText  text \"10\""),
                    @"QuestDialog\(Clone\)/questElementContainer/Slot: 0\d \| QuestDBID: q-tut-01/mainButton").Value;
                game.WaitFor(quest + "  button\n");
                Press(game, quest);
                game.WaitForServer("\"action\":\"fast_forward_quest\",\"server_time\"");
                game.WaitFor("QuestDBID: q-tut-01/mainButton/buttonText  text \"Proceed\"");
                game.WaitFor("QuestDialog(Clone)/prefabPlaceholder/TopBar(Clone)/hardCurrencyButton/buttonText  text \"100\"");
            }
        }
    }
}
