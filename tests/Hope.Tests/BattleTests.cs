using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TaltaTix.Hope.MainGameplay.Manager;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Battle jobs from the start against the server stand-in: B6 a battle against the AI, B2 cancel matchmaking.
    [Collection("Engine")]
    public class BattleTests
    {
        private const string Cards = "BattleDialog(Clone)/PlayerCardPanel/cardHolderPrefab(Clone)";
        private const string PlayerStamina = "BattleDialog(Clone)/playerPanel/staminaValue  text \"";

        // The server's new players start as veterans of every tutorial whose long sword has only the given cards.
        private static string ServerData(string folder, int cards)
        {
            string data = Path.Combine(folder, "data");
            string source = Path.Combine(GameSession.Root, "stubs", "GameServer", "data");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string templatePath = Path.Combine(data, "player_template.json");
            JObject template = JObject.Parse(File.ReadAllText(templatePath));
            JObject gameData = JObject.Parse(File.ReadAllText(Path.Combine(data, "game_data.json")));
            string[] kept = template["cards"].Select(card => (string)card["card_code"]).Take(cards).ToArray();
            template["cards"] = new JArray(template["cards"].Where(card => kept.Contains((string)card["card_code"])));
            template["card_presets"]["1"] = new JArray(template["card_presets"]["1"].Where(card => kept.Contains((string)card["card_code"])));
            template["tutorial_checkpoints"] = new JArray(gameData["tutorial_check_point"].GroupBy(step => (string)step["tutorial_set"]).Select(set =>
                new JObject { ["tutorial_set"] = set.Key, ["steps_from_checkpoint"] = new JObject(set.Select(step => new JProperty((string)step["check_point"], 1))) }));
            File.WriteAllText(templatePath, template.ToString());
            return data;
        }

        private static string WaitUntil(GameSession game, Func<string, bool> shown, float seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            string screen = UiConsole.Show();
            while (!shown(screen))
            {
                Assert.True(DateTime.UtcNow < end, "Not shown in time. Screen:\n" + screen);
                game.Run(0.2f);
                screen = UiConsole.Show();
            }
            return screen;
        }

        private static int Stamina(string screen)
        {
            int start = screen.IndexOf(PlayerStamina, StringComparison.Ordinal) + PlayerStamina.Length;
            return int.Parse(screen.Substring(start, screen.IndexOf('"', start) - start));
        }

        [Fact]
        public void AVeteranWithTooFewCardsFightsTheAIRoundByRoundUntilTheResultIsSent()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hope-battle-" + Guid.NewGuid().ToString("N"));
            using (GameSession game = new GameSession($"--data_dir \"{ServerData(folder, 7)}\""))
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                game.WaitFor("MainMenuDialog(Clone)/battleButton");
                game.Click("battleButton");

                // The battle scene is loaded with the AI as the opponent; a playable card costs stamina when clicked.
                string screen = game.WaitFor("BattleDialog(Clone)/opponentPanel/playerName  text \"Sparring Dummy", 60f);
                Match playable = null;
                while (playable == null || !playable.Success)
                {
                    game.Run(0.5f);
                    screen = UiConsole.Show();
                    playable = Regex.Match(screen, Regex.Escape(Cards) + @"\[(\d)\]  button\n");
                }
                int staminaBefore = Stamina(screen);
                game.Click(Cards + "[" + playable.Groups[1].Value + "]");
                Assert.True(Stamina(UiConsole.Show()) < staminaBefore);

                // The AI plays its cards too, its hits change the player's health, and the round ends with its result.
                int aiCards = 0;
                int playerHits = 0;
                MainGameplayManager.Instance.EnemyController.CardUseStarted += card => aiCards++;
                MainGameplayManager.Instance.MyController.BattleController.HPChanged += transaction => playerHits++;
                game.WaitFor("RoundResultDialog(Clone)/header", 120f);
                Assert.True(aiCards > 0);
                Assert.True(playerHits > 0);

                // The match ends: the result goes to the server, its dialog shows it and leads back to the menu.
                game.WaitFor("BattleResultDialog(Clone)/resultNextButton", 300f);
                Assert.Contains("\"action\":\"end_tutorial_pvp_match\"", game.ServerLog);
                game.Click("resultNextButton");
                WaitUntil(game, screen => screen.Contains("MainMenuDialog(Clone)/battleButton") && !screen.Contains("BattleDialog"), 60f);
            }
        }

        [Fact]
        public void APlayerWithAFullDeckQueuesForRankedPvPAndCancels()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hope-battle-" + Guid.NewGuid().ToString("N"));
            using (GameSession game = new GameSession($"--data_dir \"{ServerData(folder, 8)}\""))
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                game.WaitFor("MainMenuDialog(Clone)/battleButton");
                game.Click("battleButton");
                game.WaitFor("MatchmakingDialog(Clone)/cancelMatchmakingButton");
                Assert.Contains("\"action\":\"enqueue_pvp_match\"", game.ServerLog);

                // Matchmaking can be cancelled once the server has queued the player.
                game.Run(1f);
                game.Click("cancelMatchmakingButton");
                WaitUntil(game, screen => !screen.Contains("MatchmakingDialog") && screen.Contains("MainMenuDialog(Clone)/battleButton"), 10f);
                Assert.Contains("\"action\":\"dequeue_pvp_match\"", game.ServerLog);
            }
        }
    }
}
