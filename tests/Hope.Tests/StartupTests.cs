/*
 * Drives the whole game through GameSession from launch, judging by on-screen text and the
 * server's request log. Client restarts reset the engine and clear singletons before Launch.
 * Server behaviour is changed by stopping the server and starting it again with command-line
 * options. MainMenu includes the soft-currency text, so reaching it also checks the starting
 * balance of 1,000.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using TaltaTix.Utilities;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Jobs A1, A2, A5 and A6: launch, play as guest, game data and recovery, from the start against the server stand-in.
    [Collection("Engine")]
    public class StartupTests
    {
        private const string PlayerName = "MainMenuDialog(Clone)/playerProfilePanel/playerName";
        private const string MainMenu = "MainMenuDialog(Clone)/softCurrencyButton/buttonText  text \"1,000\"";
        private const string LoginGroup = "TitleDialog(Clone)/loginGroup";

        [Fact]
        public void WithoutTheServerOrInMaintenanceTheTitleSaysSoAndARetryGoesOn()
        {
            using (GameSession game = new GameSession())
            {
                // The server is down before the first launch, so the error appears; it is started
                // again before yes is clicked, so the retry reaches the login group.
                game.StopServer();
                game.Launch();
                game.WaitFor("messageText  text \"Cannot reach the game server.");
                game.StartServer();
                game.Click("yesButton");
                game.WaitFor(LoginGroup);
            }
            using (GameSession game = new GameSession("--maintenance true"))
            {
                game.Launch();
                game.WaitFor("messageText  text \"The server is under maintenance.\"");
            }
            // A client the server doesn't support is sent to the store.
            using (GameSession game = new GameSession("--client_version 2.0.0"))
            {
                game.Launch();
                game.WaitFor("titleText  text \"Update Required\"");
                // Logged returns what was written while the callback ran; the port in the store
                // URL is matched with [0-9]+ rather than a fixed number.
                string log = GameSession.Logged(() =>
                {
                    game.Run(1f);
                    game.Click("yesButton");
                });
                Assert.Matches("Application.OpenURL: http://127.0.0.1:[0-9]+/files/store\n", log);
            }
        }

        [Fact]
        public void AGuestReachesTheMainMenuTheNextStartResumesThemAndAnUnknownOneLogsInAgain()
        {
            using (GameSession game = new GameSession())
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                // The screen text is kept so the player's name line can be found again after the
                // restart.
                string menu = game.WaitFor(MainMenu);
                Assert.Contains("\"action\":\"register_user\"", game.ServerLog);

                Engine.Reset();
                Singleton.ClearAllSingleton();
                game.Launch();
                // Waiting for that exact name line checks that the same player was resumed, not a
                // new guest.
                game.WaitFor(menu.Substring(menu.IndexOf(PlayerName)).Split('\n')[0]);
                Assert.Contains("\"action\":\"get_user\"", game.ServerLog);

                game.StopServer();
                // A server using a save directory with a fresh GUID name does not know the stored
                // player, so the client drops back to the login group and the log shows error code
                // 4004.
                game.StartServer("--save_dir " + Path.Combine(Path.GetTempPath(), "hope-saves-" + System.Guid.NewGuid().ToString("N")));
                Engine.Reset();
                Singleton.ClearAllSingleton();
                game.Launch();
                game.WaitFor(LoginGroup);
                Assert.Contains("\"error_code\":4004", game.ServerLog);
            }
        }
    
        [Fact]
        public void GameDataIsDownloadedOnceAndAgainWhenTheServerVersionChanges()
        {
            using (GameSession game = new GameSession())
            {
                game.Launch();
                game.WaitFor(LoginGroup);
                game.Click("startGameButton");
                game.WaitFor(MainMenu);
                Relaunch(game);
                // Only one get_game_data request is allowed across a launch and a relaunch, so the
                // second start must reuse the data it already has.
                Assert.Single(Regex.Matches(game.ServerLog, "-> {\"action\":\"get_game_data\""));

                string data = Path.Combine(Path.GetTempPath(), "hope-data-" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(data);
                foreach (string file in Directory.GetFiles(Path.Combine(GameSession.Root, "stubs", "GameServer", "data")))
                {
                    File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
                }
                string gameData = Path.Combine(data, "game_data.json");
                // The copies in a temporary directory carry version 2 while the originals under
                // Root stay as they are; if the exact text "version": "1" is absent, nothing is
                // replaced.
                File.WriteAllText(gameData, File.ReadAllText(gameData).Replace("\"version\": \"1\"", "\"version\": \"2\""));
                game.StopServer();
                game.StartServer("--data_dir " + data);
                Relaunch(game);
                Assert.Equal(2, Regex.Matches(game.ServerLog, "-> {\"action\":\"get_game_data\"").Count);
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void ASecondLoginAsTheSamePlayerLogsTheFirstOutAndRestartsIt()
        {
            using (GameSession game = new GameSession())
            {
                game.Launch();
                game.WaitFor(LoginGroup);
                game.Click("startGameButton");
                game.WaitFor(MainMenu);
                // Regex.Match takes the first player_id in the log, which here is the guest just
                // registered.
                string id = Regex.Match(game.ServerLog, "\"player_id\":\"(\\w+)\"").Groups[1].Value;

                using (GameServerClient other = new GameServerClient(game.GamePort))
                {
                    // A second connection's get_user for this player must fail with error code
                    // 403; force_logout then brings up the other-device message in the game.
                    Assert.Equal(403, (int)other.Request("get_user", new JObject { ["player_id"] = id })["error"]["error_code"]);
                    other.Call("force_logout", new JObject { ["player_id"] = id });

                    game.WaitFor("messageText  text \"Your account has been logged in on another device.\"");
                    game.Click("yesButton");
                    // Waiting for the title and then for it to go away shows that the client
                    // restarted and logged in again by itself.
                    game.WaitFor("TitleDialog(Clone)");
                    game.WaitGone("TitleDialog(Clone)");
                    game.WaitFor(MainMenu);
                }
            }
        }

        /// <summary>
        /// Restarts only the client, keeping the server, and returns once the player name is shown,
        /// so the player was resumed rather than sent to login.
        /// </summary>
        private static void Relaunch(GameSession game)
        {
            Engine.Reset();
            Singleton.ClearAllSingleton();
            game.Launch();
            game.WaitFor(PlayerName);
        }
    }
}
