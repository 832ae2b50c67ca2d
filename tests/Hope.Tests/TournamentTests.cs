using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Utilities;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Jobs T1..T6 of the clan tournaments, from the start against the server stand-in; the game data's tournament
    // opens registration today and starts tomorrow (--today_offset moves that day to see its later phases).
    [Collection("Engine")]
    public class TournamentTests
    {
        private const string Dialog = "TournamentDialog(Clone)";
        private const string Overview = Dialog + "/contentParent/TournamentOverview(Clone)/contentPanel/";

        [Fact]
        public void T1TheOverviewShowsRegistrationAndAfterTheEndTheResult()
        {
            using (GameSession game = new GameSession())
            {
                StartInClan(game, "Blades");
                OpenTournament(game);
                game.WaitFor(Overview + "TournamentOverviewRegistration(Clone)/tournamentNameText  text \"First Tournament\"");
                game.Click("rulesTab");
                game.WaitFor("/subContentText  text \"tournament/special/stamina\"");
                game.Click("infoButton");
                game.WaitFor("TournamentInfoDialog(Clone)/tournamentStory  text \"Clans fight for glory.\"");

                Relaunch(game, "--today_offset -4");
                OpenTournament(game);
                game.WaitFor(Overview + "TournamentOverviewResult(Clone)/tournamentNameText  text \"First Tournament\"");
            }
        }

        [Fact]
        public void T2AMemberMayNotRegisterACoLeaderDoesAndTheRoundShowsTheClanBattle()
        {
            using (GameSession game = new GameSession())
            {
                StartAsGuest(game);
                string leader = (string)Send(game, "register_user", new JObject { ["region"] = "US" })["result"]["user"]["player_id"];
                string clan = CreateClan(game, leader, "Shields");
                string me = CurrentPlayer.Profile.PlayerId;
                Assert.Equal("JOINED", (string)Send(game, "clan_join_request", new JObject { ["player_id"] = me, ["clan_id"] = clan })["result"]["status"]);
                Relaunch(game, null);
                OpenTournament(game);
                game.Click("registerButton");
                game.WaitFor("titleText  text \"tournament/overview/unable-to-register\"");

                Send(game, "change_member_role", new JObject { ["requester_player_id"] = leader, ["change_role_player_id"] = me, ["new_role"] = "CoLeader" });
                Relaunch(game, null);
                OpenTournament(game);
                game.Click("registerButton");
                game.WaitFor(Overview + "TournamentOverviewStarted(Clone)/pendingContent");
                Assert.Contains("REGISTERED_TOURNAMENT", game.ServerLog);

                Relaunch(game, "--today_offset -2");
                OpenTournament(game);
                game.WaitFor(Overview + "TournamentOverviewStarted(Clone)/battleContent/playerClanName  text \"Shields\"");
            }
        }

        [Fact]
        public void T4TheStandingsListTheRegisteredClansAndARowOpensItsClan()
        {
            using (GameSession game = new GameSession())
            {
                string mine = StartInClan(game, "Blades");
                string other = Register(game, null, "Shields");
                Register(game, CurrentPlayer.Profile.PlayerId, mine);
                Relaunch(game, "--today_offset -1");
                OpenTournament(game);
                game.Click("leaderboardTab");
                string screen = game.WaitFor("/clanNameText  text \"Shields\"");
                game.WaitFor("/clanNameText  text \"Blades\"");
                string row = screen.Split('\n').First(line => line.Contains("/clanNameText  text \"Shields\"")).Trim();
                Assert.StartsWith("clicked", game.Click(row.Substring(0, row.IndexOf("/clanNameText")) + "/infoButton"));
                game.Run(1f);
                Assert.Contains("\"action\":\"get_clan_info\",\"params\":{\"apiVersion\":\"1\",\"clan_id\":\"" + other + "\"", game.ServerLog);
            }
        }

        // Registers the clan for the tournament; without a player, a new player's new clan of that name.
        private static string Register(GameSession game, string playerId, string clan)
        {
            if (playerId == null)
            {
                playerId = (string)Send(game, "register_user", new JObject { ["region"] = "US" })["result"]["user"]["player_id"];
                clan = CreateClan(game, playerId, clan);
            }
            JObject reply = Send(game, "register_tournament", new JObject { ["player_id"] = playerId, ["clan_id"] = clan, ["tournament_id"] = "t-001" });
            Assert.True(reply["result"] != null, reply.ToString());
            return clan;
        }

        private static void StartAsGuest(GameSession game)
        {
            game.Launch();
            game.WaitFor("TitleDialog(Clone)/loginGroup");
            game.Click("startGameButton");
            game.WaitFor("MainMenuDialog(Clone)/softCurrencyButton");
        }

        private static string CreateClan(GameSession game, string playerId, string clanName)
        {
            JObject reply = Send(game, "create_clan", new JObject
            {
                ["player_id"] = playerId, ["clan_name"] = clanName, ["clan_description"] = "",
                ["clan_badge"] = "{\"badge_crest\":\"crest-01\",\"badge_color\":\"color-01\"}", ["clan_country"] = "US",
                ["clan_pvp_rating_required"] = "0", ["clan_type"] = "0"
            });
            Assert.True(reply["result"]?["clan"] != null, reply.ToString());
            return (string)reply["result"]["clan"]["clan_id"];
        }

        // A new guest who then founds a clan (a raw request, as the clan dialog would send it) and comes back in.
        private static string StartInClan(GameSession game, string clanName)
        {
            StartAsGuest(game);
            string clan = CreateClan(game, CurrentPlayer.Profile.PlayerId, clanName);
            Relaunch(game, null);
            return clan;
        }

        // The game again from the start; with options, on a restarted server.
        private static void Relaunch(GameSession game, string serverOptions)
        {
            Engine.Reset();
            Singleton.ClearAllSingleton();
            if (serverOptions != null)
            {
                game.StopServer();
                game.StartServer(serverOptions);
            }
            game.Launch();
            game.WaitFor("MainMenuDialog(Clone)/softCurrencyButton");
            game.Run(2f);
            if (UiConsole.Show().Contains("StorytellingDialog(Clone)/skipButton"))
            {
                game.Click("skipButton");
            }
        }

        private static void OpenTournament(GameSession game)
        {
            Assert.StartsWith("clicked", game.Click("tournamentButton"));
            game.WaitFor(Dialog + "/overviewTab  toggle on");
            game.Run(1f);
            if (UiConsole.Show().Contains("text \"tournament/special-rules-popup-title\""))
            {
                game.Click("CommonModalDialog(Clone)/yesButton");
            }
        }

        // One request on a connection of its own to the server's game port, and its reply.
        private static JObject Send(GameSession game, string action, JObject parameters)
        {
            int port = int.Parse(Regex.Match(game.ServerLog, @", game (\d+),").Groups[1].Value);
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            using (StreamReader reader = new StreamReader(client.GetStream()))
            using (StreamWriter writer = new StreamWriter(client.GetStream()))
            {
                reader.ReadLine();
                writer.Write(new JObject { ["action"] = action, ["params"] = parameters }.ToString(Newtonsoft.Json.Formatting.None) + "\r\n");
                writer.Flush();
                return JObject.Parse(reader.ReadLine());
            }
        }
    }
}
