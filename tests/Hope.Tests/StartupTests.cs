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

        [Fact]
        public void AGuestReachesTheMainMenuAndTheNextStartResumesThem()
        {
            using (GameSession game = new GameSession())
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                string menu = game.WaitFor("MainMenuDialog(Clone)/softCurrencyButton/buttonText  text \"1,000\"");
                Assert.Contains("\"action\":\"register_user\"", game.ServerLog);

                Engine.Reset();
                Singleton.ClearAllSingleton();
                game.Launch();
                game.WaitFor(menu.Substring(menu.IndexOf(PlayerName)).Split('\n')[0]);
                Assert.Contains("\"action\":\"get_user\"", game.ServerLog);
            }
        }
    }
}
