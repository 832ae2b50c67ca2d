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

        [Fact]
        public void K3RequestToJoinAClanK2ViewItK4CancelTheRequestThenJoinAnOpenClan()
        {
            using (GameSession game = new GameSession())
            using (Peer leader = new Peer(Port(game, "game")))
            {
                leader.CreateClan("Tigers", "INTERNATIONAL", 1);
                using (Peer other = new Peer(Port(game, "game")))
                {
                    other.CreateClan("Wolves", "INTERNATIONAL", 0);
                }
                StartAsGuest(game);
                game.Click("clanButton");
                string tigers = Row(game.WaitFor("clanName  text \"Tigers\""), "Tigers");

                game.Click(tigers + "/joinButton");
                game.WaitFor(tigers + "/stateLabel  text \"clans/search-dialog/join-request-sent-message\"");
                AssertLogged(game, "\"status\":\"SENT\"");

                game.Click(tigers + "/showClanButton");
                game.WaitFor("ClanDialog(Clone)/clanName  text \"Tigers\"");
                AssertLogged(game, "\"action\":\"get_clan_info\"");
                game.Click("cancelJoinClanRequestButton");
                game.WaitFor("titleText  text \"clans/clan-info-dialog/cancel-request\"");
                game.Click("yesButton");
                game.WaitFor("joinClanPanelController/joinClanRequestButton");
                AssertLogged(game, "\"action\":\"cancel_clan_request\"");

                game.Click("ClanDialog(Clone)/topBarPrefabPlaceHolder/TopBar(Clone)/backButton");
                game.WaitFor("titleText  text \"clans/leave-clan-dialog/title\"");
                game.Click("yesButton");
                WaitForGone(game, "ClanDialog(Clone)");
                game.Click(Row(UiConsole.Show(), "Wolves") + "/joinButton");
                string screen = game.WaitFor("ClanDialog(Clone)/leaveClanButton");
                Assert.Contains("ClanDialog(Clone)/clanName  text \"Wolves\"", screen);
                AssertLogged(game, "\"status\":\"JOINED\"");
            }
        }

        [Fact]
        public void K5CreateAClanAfterTheEmptyAndBadWordChecks()
        {
            using (GameSession game = new GameSession())
            {
                StartAsGuest(game);
                game.Click("clanButton");
                game.WaitFor("ClansSearchDialog(Clone)/panelMessage");
                game.Click("buttonCreate");
                game.WaitFor("ClanCreationDialog(Clone)/mainButtonText  text \"1000\"");

                game.Click("mainButton");
                game.WaitFor("titleText  text \"clans/creation-dialog/not-valid/title\"");
                game.Click("yesButton");
                UiConsole.Type("ClanCreationDialog(Clone)/clanName", "Shit Squad");
                UiConsole.Type("ClanCreationDialog(Clone)/clanDescription", "We fight");
                game.Click("mainButton");
                game.WaitFor("titleText  text \"clans/creation-dialog/bad-word/title\"");
                game.Click("yesButton");
                Assert.DoesNotContain("\"action\":\"create_clan\"", game.ServerLog);

                UiConsole.Type("ClanCreationDialog(Clone)/clanName", "Ravens");
                game.Click("clanType/switchRight");
                game.Click("browseLocationButton");
                string screen = game.WaitFor("label  text \"Thailand\"");
                game.Click(Regex.Match(screen, @"(itemPrefab\(Clone\)\[\d\])/label  text ""Thailand""").Groups[1].Value);
                game.Click("CountryChooseDialog(Clone)/okButton");
                game.Click("mainButton");
                screen = game.WaitFor("ClanDialog(Clone)/clanName  text \"Ravens\"");
                Assert.Contains("clanTypeValuetext  text \"clans/common/type/request\"", screen);
                Assert.Contains("locationValueText  text \"TH\"", screen);
                Assert.Contains("ClanDialog(Clone)/editClanButton", screen);
                game.WaitFor("softCurrencyButton/buttonText  text \"0\"");
            }
        }

        [Fact]
        public void K7OpenMyClanTabsK8ChatWithAClanmateK11Leave()
        {
            using (GameSession game = new GameSession())
            using (Peer leader = new Peer(Port(game, "game")))
            {
                string clanId = leader.CreateClan("Owls", "INTERNATIONAL", 0);
                StartAsGuest(game);
                game.Click("clanButton");
                game.Click(Row(game.WaitFor("clanName  text \"Owls\""), "Owls") + "/joinButton");
                game.WaitFor("ClanDialog(Clone)/leaveClanButton");
                AssertLogged(game, "\"action\":\"get_player_clan\"");
                AssertLogged(game, "paramAdd uuid=");
                AssertLogged(game, "roomAdd " + clanId);

                game.Click("memberToggle");
                string screen = game.WaitFor("clan_member_item[2]/playerName");
                Assert.Contains("playerName  text \"Newcomer " + leader.PlayerId + "\"", screen);
                game.Click("donationToggle");
                game.WaitFor("cardDonationTab/playerDonationRequestElement");
                game.Click("homeToggle");

                using (ChatPeer chat = new ChatPeer(Port(game, "chat"), leader.PlayerId, clanId))
                {
                    chat.Say("welcome to the owls");
                    game.WaitFor("message  text \"welcome to the owls\"");
                    UiConsole.Type("chatInputField", "hello shit owls");
                    game.Click("chatInputButton");
                    Assert.Contains("\"user_message\":\"hello **** owls\"", chat.ReadUntil("hello"));
                    for (int i = 0; i < 6; i++)
                    {
                        UiConsole.Type("chatInputField", "line " + i);
                        game.Click("chatInputButton");
                    }
                    game.WaitFor("titleText  text \"clans/chat/cooldown-message-title\"");
                    Assert.DoesNotContain("line 5", chat.ReadUntil("line 4"));
                    game.Click("yesButton");
                }

                game.Click("leaveClanButton");
                game.WaitFor("titleText  text \"clans/clan-info-dialog/leave-message-title\"");
                game.Click("yesButton");
                game.WaitFor("ClanDialog(Clone)/memberOnlyText");
                AssertLogged(game, "\"action\":\"leave_clan\"");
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

        // A second player's chat connection, bound and in the clan's room.
        private sealed class ChatPeer : IDisposable
        {
            private readonly TcpClient client;
            private readonly StreamReader reader;
            private readonly StreamWriter writer;
            private readonly string playerId;

            public ChatPeer(int port, string playerId, string room)
            {
                this.playerId = playerId;
                Room = room;
                client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 };
                reader = new StreamReader(client.GetStream());
                writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                reader.ReadLine();
                writer.WriteLine("paramAdd uuid=" + playerId);
                writer.WriteLine("roomAdd " + room);
            }

            public string Room { get; }

            public void Say(string text)
            {
                writer.WriteLine("say " + Room + " " + new JObject
                {
                    ["action"] = "CHAT_SAY", ["user_message"] = text, ["role"] = 0, ["owner_id"] = playerId, ["owner_name"] = "Newcomer " + playerId
                }.ToString(Newtonsoft.Json.Formatting.None));
            }

            // The lines the room sent up to the first holding the text.
            public string ReadUntil(string text)
            {
                string lines = "";
                string line;
                do
                {
                    line = reader.ReadLine();
                    lines += line + "\n";
                }
                while (!line.Contains(text));
                return lines;
            }

            public void Dispose()
            {
                client.Dispose();
            }
        }
    }
}
