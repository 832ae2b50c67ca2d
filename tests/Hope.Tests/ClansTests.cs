using System;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Jobs K1..K15 (clans, clan chat, card donations, friendly sparring) from the start against the server stand-in;
    // a clanmate is a second player speaking raw lines to the server stand-in.
    [Collection("Engine")]
    public class ClansTests
    {
        private const string Badge = "{\"badge_crest\":\"crest-01\",\"badge_color\":\"color-01\"}";

        // A fresh guest at the main menu, the opening storytelling skipped.
        private static void StartAsGuest(GameSession game)
        {
            game.Launch();
            game.WaitFor("TitleDialog(Clone)/loginGroup");
            game.Click("startGameButton");
            game.WaitFor("StorytellingDialog(Clone)/skipButton");
            game.Click("skipButton");
            game.Run(1f);
        }

        // The server stand-in's log reaches the test a little after the reply reaches the client.
        private static void AssertLogged(GameSession game, string text)
        {
            for (int i = 0; i < 50 && !game.ServerLog.Contains(text); i++)
            {
                game.Run(0.1f);
            }
            Assert.Contains(text, game.ServerLog);
        }

        private static string WaitForGone(GameSession game, string text)
        {
            for (int i = 0; i < 100 && UiConsole.Show().Contains(text); i++)
            {
                game.Run(0.1f);
            }
            string screen = UiConsole.Show();
            Assert.DoesNotContain(text, screen);
            return screen;
        }

        private static int Port(GameSession game, string server)
        {
            return int.Parse(Regex.Match(game.ServerLog, server + @" (\d+),").Groups[1].Value);
        }

        private static string Row(string screen, string clanName)
        {
            Match row = Regex.Match(screen, @"(\S*clansSearchDialogItemPrefab\(Clone\)(\[\d\])?)/clanName  text """ + clanName + "\"");
            Assert.True(row.Success, clanName + " not listed:\n" + screen);
            return row.Groups[1].Value;
        }

        [Fact]
        public void K1FindClansRecommendedByNameAndByCountryAndType()
        {
            using (GameSession game = new GameSession())
            using (Peer other = new Peer(Port(game, "game")))
            {
                other.CreateClan("Wolves", "INTERNATIONAL", 0);
                using (Peer third = new Peer(Port(game, "game")))
                {
                    third.CreateClan("Tigers", "TH", 1);
                }
                StartAsGuest(game);

                game.Click("clanButton");
                string screen = game.WaitFor("clanName  text \"Tigers\"");
                Assert.Contains("clanName  text \"Wolves\"", screen);
                AssertLogged(game, "\"action\":\"get_recommended_clans\"");

                UiConsole.Type("searchInputField", "wol");
                game.Click("buttonSearch");
                screen = WaitForGone(game, "clanName  text \"Tigers\"");
                Assert.Contains("clanName  text \"Wolves\"", screen);

                game.Click("buttonAdvancedSearch");
                game.WaitFor("ClansSearchAdvancedDialog(Clone)/buttonApply");
                game.Click("buttonBrowseLocation");
                screen = game.WaitFor("label  text \"Thailand\"");
                game.Click(Regex.Match(screen, @"(itemPrefab\(Clone\)\[\d\])/label  text ""Thailand""").Groups[1].Value);
                game.Click("okButton");
                game.WaitFor("clanLocation  text \"Thailand\"");
                game.Click("clanType/switchLeft");
                game.WaitFor("clanType/label  text \"common/misc/any\"");
                game.Click("buttonApply");
                UiConsole.Type("searchInputField", "i");
                game.Click("buttonSearch");
                screen = WaitForGone(game, "clanName  text \"Wolves\"");
                Assert.Contains("clanName  text \"Tigers\"", screen);
                AssertLogged(game, "\"action\":\"search_clan_any_type\"");
            }
        }

        // A second player as raw lines to the server stand-in's game port.
        private sealed class Peer : IDisposable
        {
            private readonly TcpClient client;
            private readonly StreamReader reader;
            private readonly StreamWriter writer;

            public Peer(int port, string playerId = null)
            {
                client = new TcpClient("127.0.0.1", port);
                reader = new StreamReader(client.GetStream());
                writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                reader.ReadLine();
                PlayerId = playerId ?? (string)Send("register_user", new JObject { ["region"] = "US" })["user"]["player_id"];
            }

            public string PlayerId { get; }

            public JObject Send(string action, JObject parameters)
            {
                parameters["player_id"] = parameters["player_id"] ?? PlayerId;
                writer.WriteLine(new JObject { ["action"] = action, ["params"] = parameters }.ToString(Newtonsoft.Json.Formatting.None));
                while (true)
                {
                    JObject reply = JObject.Parse(reader.ReadLine());
                    if ((string)reply["action"] == action && reply["event"] == null)
                    {
                        Assert.Null(reply["error"]);
                        return (JObject)reply["result"];
                    }
                }
            }

            public string CreateClan(string name, string country, int type)
            {
                return (string)Send("create_clan", new JObject
                {
                    ["clan_name"] = name, ["clan_description"] = "", ["clan_badge"] = Badge, ["clan_country"] = country,
                    ["clan_pvp_rating_required"] = "0", ["clan_type"] = type.ToString()
                })["clan"]["clan_id"];
            }

            public void Dispose()
            {
                client.Dispose();
            }
        }
    }
}
