/*
 * Tests clan search, joining, chat, card donations and friendly sparring by playing one guest
 * through the UI beside raw second players. Creating the GameSession starts the server, and Port
 * reads its game and chat ports from the log. Peer objects can then register users and create
 * clans before the guest starts. Peer sends game actions through GameServerClient and fills in its
 * own player id. ChatPeer speaks the chat port's line commands. Server-side effects are checked on
 * the log through AssertLogged and WaitForServer. Some tests restart the client, or the server
 * with an edited save file, to check what persists.
 */
using System;
using System.IO;
using System.Linq;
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
        /// <summary>
        /// The badge is sent as a JSON string inside the create_clan request's clan_badge field,
        /// not as a nested object.
        /// </summary>
        private const string Badge = "{\"badge_crest\":\"crest-01\",\"badge_color\":\"color-01\"}";

        // The server stand-in's log reaches the test a little after the reply reaches the client.
        private static void AssertLogged(GameSession game, string text)
        {
            // Waits for the text instead of searching the log once, since the log can lag behind
            // the client. Escaping makes braces and quotes in the text match literally.
            game.WaitForServer(Regex.Escape(text));
        }

        private static string WaitForGone(GameSession game, string text)
        {
            // Returns the dump taken after the text has gone, so callers can check what replaced
            // it.
            game.WaitGone(text);
            return UiConsole.Show();
        }

        // Closes the message dialogs, the top one first.
        private static void DismissMessages(GameSession game)
        {
            MatchCollection open;
            // Each round takes a fresh dump and collects the yes-button paths of every message
            // dialog clone, indexed or not. \S* widens each match to the full path. At most 20
            // rounds run, and the loop stops as soon as none is found.
            for (int i = 0; i < 20 && (open = Regex.Matches(UiConsole.Show(), @"\S*CommonModalDialog\(Clone\)(\[\d+\])?/yesButton")).Count > 0; i++)
            {
                // The last match in the dump is the top dialog, so dialogs close top first.
                game.Click(open[open.Count - 1].Value);
                // Half a second lets the clicked dialog close before the next dump.
                game.Run(0.5f);
            }
        }

        private static int Port(GameSession game, string server)
        {
            // Reads the number after the server's name and a space, up to a comma. For example,
            // "game 41234," gives 41234. Without such a line the capture is empty and int.Parse
            // throws.
            return int.Parse(Regex.Match(game.ServerLog, server + @" (\d+),").Groups[1].Value);
        }

        private static string Row(string screen, string clanName)
        {
            // Captures the path of the search row whose clanName shows the given name, with or
            // without a one-digit index; the name is used as pattern text.
            Match row = Regex.Match(screen, @"(\S*clansSearchDialogItemPrefab\(Clone\)(\[\d\])?)/clanName  text """ + clanName + "\"");
            // The failure message includes the whole dump to show which clans were listed.
            Assert.True(row.Success, clanName + " not listed:\n" + screen);
            // The row's path, to which callers append a child such as joinButton.
            return row.Groups[1].Value;
        }

        [Fact]
        public void K1FindClansRecommendedByNameAndByCountryAndType()
        {
            // The player has won a match (rating 20): the search lists the clans it may join, not those that require more.
            string folder = Path.Combine(Path.GetTempPath(), "hope-clans-" + Guid.NewGuid().ToString("N"));
            // The template sets the new player's rating to 20.
            using (GameSession game = new GameSession(GameSession.ServerData(folder, (gameData, template) => template["user"]["pvp_rating"] = 20)))
            using (Peer other = new Peer(Port(game, "game")))
            {
                // CreateClan takes the name, country, type and required rating, which defaults to
                // 0.
                other.CreateClan("Wolves", "INTERNATIONAL", 0);
                using (Peer third = new Peer(Port(game, "game")))
                {
                    // Each extra peer is disposed right after creating its clan; the search below
                    // still lists Tigers.
                    third.CreateClan("Tigers", "TH", 1);
                }
                using (Peer fourth = new Peer(Port(game, "game")))
                {
                    // Wolfpack requires a rating of 50, above the player's 20, so it must not be
                    // listed.
                    fourth.CreateClan("Wolfpack", "INTERNATIONAL", 0, 50);
                }
                // The guest starts only after the clans exist, so the first search already sees
                // them.
                game.StartAsGuest();

                game.Click("clanButton");
                string screen = game.WaitFor("clanName  text \"Tigers\"");
                // Wolves is listed beside Tigers, but Wolfpack is not.
                Assert.Contains("clanName  text \"Wolves\"", screen);
                // The row template is a prefab of its own: only the clans' rows show.
                Assert.DoesNotContain("/clansSearchDialogItemPrefab/", screen);
                AssertLogged(game, "\"action\":\"get_recommended_clans\"");

                UiConsole.Type("searchInputField", "wol");
                game.Click("buttonSearch");
                // Searching "wol" removes Tigers; Wolves stays and Wolfpack still does not show.
                screen = WaitForGone(game, "clanName  text \"Tigers\"");
                Assert.Contains("clanName  text \"Wolves\"", screen);
                Assert.DoesNotContain("clanName  text \"Wolfpack\"", screen);

                game.Click("buttonAdvancedSearch");
                game.WaitFor("ClansSearchAdvancedDialog(Clone)/buttonApply");
                game.Click("buttonBrowseLocation");
                screen = game.WaitFor("label  text \"Thailand\"");
                // Clicks the country list item labelled Thailand, whatever its index.
                game.Click(Regex.Match(screen, @"(itemPrefab\(Clone\)\[\d\])/label  text ""Thailand""").Groups[1].Value);
                game.Click("okButton");
                game.WaitFor("clanLocation  text \"Thailand\"");
                game.Click("clanType/switchLeft");
                // switchLeft moves the type to Any.
                game.WaitFor("clanType/label  text \"Any\"");
                game.Click("buttonApply");
                UiConsole.Type("searchInputField", "i");
                game.Click("buttonSearch");
                // With Thailand and Any applied, searching "i" drops the international Wolves and
                // keeps Tigers.
                screen = WaitForGone(game, "clanName  text \"Wolves\"");
                Assert.Contains("clanName  text \"Tigers\"", screen);
                // The server got the search for any clan type.
                AssertLogged(game, "\"action\":\"search_clan_any_type\"");
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void K3RequestToJoinAClanK2ViewItK4CancelTheRequestThenJoinAnOpenClanK15AcceptASparringRequestIntoTheMatch()
        {
            using (GameSession game = new GameSession())
            using (Peer leader = new Peer(Port(game, "game")))
            using (Peer other = new Peer(Port(game, "game")))
            {
                // Tigers has type 1, for which joining sends a request; Wolves has type 0, which
                // the player joins at once.
                leader.CreateClan("Tigers", "INTERNATIONAL", 1);
                string wolves = other.CreateClan("Wolves", "INTERNATIONAL", 0);
                game.StartAsGuest();
                // The player picks the sword and shield on the menu (the client fills and saves its preset).
                game.Click("MainMenuDialog(Clone)/presetTypeTogglesPanel/ssPresetToggle");
                // Waits for the "<- " line of the deck upload, so the picked preset is saved
                // before any sparring request uses it.
                game.WaitForServer("<- \\{\"action\":\"upload_preset\"");
                game.Click("clanButton");
                string tigers = Row(game.WaitFor("clanName  text \"Tigers\""), "Tigers");

                game.Click(tigers + "/joinButton");
                game.WaitFor(tigers + "/stateLabel  text \"Request sent\"");
                // The log shows the join request's SENT status.
                AssertLogged(game, "\"status\":\"SENT\"");

                game.Click(tigers + "/showClanButton");
                game.WaitFor("ClanDialog(Clone)/clanName  text \"Tigers\"");
                // Opening the clan from its row loads the clan's info.
                AssertLogged(game, "\"action\":\"get_clan_info\"");
                game.Click("cancelJoinClanRequestButton");
                game.WaitFor("titleText  text \"Cancel request\"");
                game.Click("yesButton");
                // After cancelling, the clan dialog offers the join request button again.
                game.WaitFor("joinClanPanelController/joinClanRequestButton");
                AssertLogged(game, "\"action\":\"cancel_clan_request\"");

                game.Click("ClanDialog(Clone)/topBarPrefabPlaceHolder/TopBar(Clone)/backButton");
                WaitForGone(game, "ClanDialog(Clone)");
                // The search list is back in the dump, and the Wolves row's join button is
                // clicked.
                game.Click(Row(UiConsole.Show(), "Wolves") + "/joinButton");
                string screen = game.WaitFor("ClanDialog(Clone)/leaveClanButton");
                Assert.Contains("ClanDialog(Clone)/clanName  text \"Wolves\"", screen);
                // Joining the open clan gives the JOINED status at once.
                AssertLogged(game, "\"status\":\"JOINED\"");

                // K15: the clanmate's sparring request shows in the panel with the battle button alone; accepting it starts the match for both.
                AssertLogged(game, "roomAdd " + wolves);
                game.Run(1f);
                // The request carries preset 1 and must be SENT.
                Assert.Equal("SENT", (string)other.Send("send_friendly_sparring_request", new JObject { ["preset_id"] = "1" })["request_status"]);
                string panel = game.WaitFor("friendlyMatchPanel/requestInProgressPanel/playerNameText  text \"Newcomer " + other.PlayerId + "\"");
                // The receiver sees only the battle button: neither the request button nor the
                // cancel button.
                Assert.DoesNotMatch(@"friendlyMatchPanel/\S*(requestButton|cancelButton)", panel);
                game.Click("friendlyMatchPanel/requestInProgressPanel/battleButton");
                AssertLogged(game, "\"action\":\"accept_friendly_sparring_request\",\"server_time\"");
                // Reads the START_MATCH event that the clanmate receives.
                JObject start = other.Event("START_MATCH");
                // The room id is matched below with the relay's joined line.
                string room = (string)start["room_id"];
                // The accepting player's side is built from the sword and shield it picked, the one its request carried.
                JToken mine = start["data"][(string)start["opponent_id"]];
                // The player's side must use active preset 4, the sword-and-shield equipment and
                // "ss-" cards only.
                Assert.Equal(4, (int)mine["user"]["active_preset"]);
                Assert.Contains(mine["equipment"], e => (string)e["game_data_id"] == "wp-ss-01");
                Assert.All(mine["cards"], c => Assert.StartsWith("ss-", (string)c["card_code"]));
                // The battle flow joins the match's room on the relay (the raw clanmate never does, so it waits there).
                AssertLogged(game, "\"op\":\"joined\",\"room\":\"" + room + "\"");
                // Exactly two START_MATCH lines went out, one to each player.
                Assert.Equal(2, Regex.Matches(game.ServerLog, "<- \\{\"action\":\"START_MATCH\"").Count);
                game.WaitFor("accepted the sparring match of Newcomer " + other.PlayerId + ".");

                // Both players report the match's end; the clan's activities get one result.
                other.Send("end_friendly_match", new JObject { ["opponent_id"] = start["opponent_id"], ["match_res"] = "1" });
                // A peer given the player's id skips registration and sends as that player,
                // reporting "2".
                using (Peer player = new Peer(Port(game, "game"), (string)start["opponent_id"]))
                {
                    player.Send("end_friendly_match", new JObject { ["opponent_id"] = other.PlayerId, ["match_res"] = "2" });
                }
                // Exactly one activity in the clan carries the sparring result, though both
                // players reported.
                Assert.Single(other.Send("get_player_clan", new JObject())["activities"], a => ((string)a["message_content"]).Contains("FRIENDLY_SPARRING_RESULT"));
            }
        }

        [Fact]
        public void K5CreateAClanAfterTheEmptyAndBadWordChecksK15SendAndCancelASparringRequest()
        {
            using (GameSession game = new GameSession())
            {
                game.StartAsGuest();
                game.Click("clanButton");
                game.WaitFor("ClansSearchDialog(Clone)/panelMessage");
                game.Click("buttonCreate");
                // Creating a clan costs 1000, as the button shows; the soft currency is 0 after
                // creation.
                game.WaitFor("ClanCreationDialog(Clone)/mainButtonText  text \"1000\"");

                game.Click("mainButton");
                // An empty form is refused as invalid.
                game.WaitFor("titleText  text \"Invalid details\"");
                game.Click("yesButton");
                UiConsole.Type("ClanCreationDialog(Clone)/clanName", "Shit Squad");
                UiConsole.Type("ClanCreationDialog(Clone)/clanDescription", "We fight");
                game.Click("mainButton");
                // A name with a banned word is refused.
                game.WaitFor("titleText  text \"Words not allowed\"");
                game.Click("yesButton");
                // No create_clan request reached the server for either refused form.
                Assert.DoesNotContain("\"action\":\"create_clan\"", game.ServerLog);

                UiConsole.Type("ClanCreationDialog(Clone)/clanName", "Ravens");
                // K5: the badge picker's colour row scrolls at its arrows.
                game.Click("browseBadgeButton");
                // At the start, the colour row's left arrow shows but takes no clicks.
                game.WaitFor("clanBadgeColorCustomization/leftArrowButton  button (not interactable)");
                game.Click("clanBadgeColorCustomization/rightArrowButton");
                // The newline right after "button" makes the wait match only once the left arrow's
                // line lacks "(not interactable)".
                game.WaitFor("clanBadgeColorCustomization/leftArrowButton  button\n");
                game.Click("ClanBadgeSelectDialog(Clone)/okButton");
                // switchRight sets the clan's type, which the clan dialog then shows as By
                // request.
                game.Click("clanType/switchRight");
                game.Click("browseLocationButton");
                string screen = game.WaitFor("label  text \"Thailand\"");
                game.Click(Regex.Match(screen, @"(itemPrefab\(Clone\)\[\d\])/label  text ""Thailand""").Groups[1].Value);
                game.Click("CountryChooseDialog(Clone)/okButton");
                game.Click("mainButton");
                screen = game.WaitFor("ClanDialog(Clone)/clanName  text \"Ravens\"");
                Assert.Contains("clanTypeValuetext  text \"By request\"", screen);
                // Thailand is shown in the clan dialog as TH.
                Assert.Contains("locationValueText  text \"TH\"", screen);
                Assert.Contains("ClanDialog(Clone)/editClanButton", screen);
                // Waits until the soft currency reads 0, which is 1000 less the creation price of
                // 1000.
                screen = game.WaitFor("softCurrencyButton/buttonText  text \"0\"");

                // K15: only the request button shows until a request is sent; then the sender's cancel button.
                Assert.DoesNotMatch(@"friendlyMatchPanel/\S*(battleButton|cancelButton)", screen);
                game.Click("friendlyMatchPanel/requestAvailablePanel/requestButton");
                screen = game.WaitFor("friendlyMatchPanel/requestInProgressPanel/waitingInfoText  text \"Waiting for a sparring partner...\"");
                // While waiting for a partner, the sender sees only its cancel button.
                Assert.DoesNotMatch(@"friendlyMatchPanel/\S*(requestButton|battleButton)", screen);
                AssertLogged(game, "\"request_status\":\"SENT\"");
                game.Click("friendlyMatchPanel/requestInProgressPanel/cancelButton");
                game.WaitFor("friendlyMatchPanel/requestAvailablePanel/requestButton");
                // The cancel is logged as one cancelled request.
                AssertLogged(game, "\"cancelled\":1");
            }
        }

        [Fact]
        public void K7OpenMyClanTabsK8ChatWithAClanmateK11Leave()
        {
            using (GameSession game = new GameSession())
            using (Peer leader = new Peer(Port(game, "game")))
            {
                string clanId = leader.CreateClan("Owls", "INTERNATIONAL", 0);
                game.StartAsGuest();
                game.Click("clanButton");
                // Owls has type 0, so the join button joins it at once.
                game.Click(Row(game.WaitFor("clanName  text \"Owls\""), "Owls") + "/joinButton");
                game.WaitFor("ClanDialog(Clone)/leaveClanButton");
                AssertLogged(game, "\"action\":\"get_player_clan\"");
                // The client binds its chat id and joins the clan's room, the same two commands
                // ChatPeer sends.
                AssertLogged(game, "paramAdd uuid=");
                AssertLogged(game, "roomAdd " + clanId);

                game.Click("memberToggle");
                string screen = game.WaitFor("clan_member_item[2]/playerName");
                Assert.Contains("playerName  text \"Newcomer " + leader.PlayerId + "\"", screen);
                game.Click("donationToggle");
                game.WaitFor("cardDonationTab/playerDonationRequestElement");
                game.Click("homeToggle");
                // The chat reaches a clanmate who closed the clan dialog and opened it again, once the chat pool's idle rows
                // have expired.
                game.Click("ClanDialog(Clone)/topBarPrefabPlaceHolder/TopBar(Clone)/backButton");
                WaitForGone(game, "ClanDialog(Clone)");
                // Fifteen seconds with the dialog closed let the chat pool's idle rows expire
                // before reopening.
                game.Run(15f);
                game.Click("clanButton");
                game.WaitFor("ClanDialog(Clone)/leaveClanButton");
                // A member who declines to leave stays in the chat.
                game.Click("leaveClanButton");
                game.WaitFor("titleText  text \"Leave clan\"");
                // Declining the leave prompt keeps the player in the clan and its chat room for
                // the chat below.
                game.Click("CommonModalDialog(Clone)/noButton");

                // The chat peer speaks as the clan leader in the clan's room.
                using (ChatPeer chat = new ChatPeer(Port(game, "chat"), leader.PlayerId, clanId))
                {
                    chat.Say("welcome to the owls");
                    // The leader's line reaches the player's chat view.
                    game.WaitFor("message  text \"welcome to the owls\"");
                    // Typing ends with the keyboard's done: the field submits the message.
                    UiConsole.Type("chatInputField", "hello shit owls");
                    game.Run(0.5f);
                    // The banned word arrives masked in what the room sends to the clanmate.
                    Assert.Contains("hello **** owls", chat.ReadUntil("hello"));
                    // A sent message warns of nothing; an empty one warns.
                    Assert.DoesNotContain("Empty message", UiConsole.Show());
                    // Typing an empty text submits it, which shows the empty message warning.
                    UiConsole.Type("chatInputField", "");
                    game.WaitFor("titleText  text \"Empty message\"");
                    // Six lines go 0.2 seconds apart.
                    for (int i = 0; i < 6; i++)
                    {
                        UiConsole.Type("chatInputField", "line " + i);
                        game.Run(0.2f);
                    }
                    // The fast lines trigger the Slow down warning.
                    game.WaitFor("titleText  text \"Slow down\"");
                    AssertLogged(game, "line 4");
                    Assert.DoesNotContain("line 5", game.ServerLog);
                }
                game.Run(1f);
                // Closes the warnings left over from the chat checks before the leave button is
                // used.
                DismissMessages(game);

                game.Click("leaveClanButton");
                game.WaitFor("titleText  text \"Leave clan\"");
                // The yes button of the leave prompt is the top dialog that DismissMessages
                // clicks.
                DismissMessages(game);
                // After leaving, the dialog shows the members-only text.
                game.WaitFor("ClanDialog(Clone)/memberOnlyText");
                AssertLogged(game, "\"action\":\"leave_clan\"");
            }
        }

        [Fact]
        public void K9AcceptAJoinRequestK10PromoteAndKickByTheRoleRulesK6EditTheClan()
        {
            using (GameSession game = new GameSession())
            using (Peer requester = new Peer(Port(game, "game")))
            using (Peer refused = new Peer(Port(game, "game")))
            {
                game.StartAsGuest();
                game.Click("clanButton");
                game.WaitFor("ClansSearchDialog(Clone)/panelMessage");
                game.Click("buttonCreate");
                game.WaitFor("ClanCreationDialog(Clone)/mainButtonText");
                UiConsole.Type("ClanCreationDialog(Clone)/clanName", "Hawks");
                UiConsole.Type("ClanCreationDialog(Clone)/clanDescription", "We fly");
                // switchRight makes the clan take join requests.
                game.Click("clanType/switchRight");
                game.Click("mainButton");
                game.WaitFor("ClanDialog(Clone)/clanName  text \"Hawks\"");
                // The clan's id is read from the server's reply in the log, as "c" followed by
                // digits.
                string clanId = Regex.Match(game.ServerLog, @"""clan_id"":""(c\d+)"",""clan_name"":""Hawks""").Groups[1].Value;
                // The creator has joined the clan's chat room, which the replies below are posted
                // to.
                AssertLogged(game, "roomAdd " + clanId);
                game.Run(1f);

                Assert.Equal("SENT", (string)requester.Send("clan_join_request", new JObject { ["clan_id"] = clanId })["status"]);
                // Both peers send join requests, and both come back SENT.
                Assert.Equal("SENT", (string)refused.Send("clan_join_request", new JObject { ["clan_id"] = clanId })["status"]);
                game.WaitFor("tabController/clanMemberNotification");
                game.Click("memberToggle");
                // A request row's path is named by the requester's shown name.
                string row = "scrollRect/Newcomer " + requester.PlayerId;
                game.WaitFor(row + "/playerNameText");
                // The request shows again when the dialog is opened again after the pool's idle rows have expired, and stays
                // past the pool's rent time.
                game.Run(1f);
                game.Click("ClanMemberRequestDialog(Clone)/closeButton");
                WaitForGone(game, "ClanMemberRequestDialog(Clone)");
                // Fifteen seconds with the request dialog closed let the pool's idle rows expire.
                game.Run(15f);
                game.Click("homeToggle");
                game.Click("memberToggle");
                // Ten more seconds with the dialog open pass the pool's rent time; the row must
                // still be there after.
                game.Run(10f);
                game.WaitFor(row + "/playerNameText");
                // The second request is declined first; the first one's row stays in the open dialog until it is accepted.
                game.Click("scrollRect/Newcomer " + refused.PlayerId + "/rejectButton");
                // The second request is declined first, while the first one's row stays.
                AssertLogged(game, "\"action\":\"decline_join_request\"");
                game.Run(1f);
                game.Click(row + "/acceptButton");
                // After acceptance, the requester becomes the second member.
                game.WaitFor("clan_member_item[2]/playerName  text \"Newcomer " + requester.PlayerId + "\"");
                AssertLogged(game, "\"action\":\"accept_clan_request\"");
                // No ArgumentOutOfRangeException was logged while rows were removed from the open
                // dialog.
                Assert.DoesNotContain(game.Errors, error => error.Contains("ArgumentOutOfRangeException"));
                // Each reply takes its request out of the clan's activity history.
                game.WaitForServer("\"action\":\"remove_activity_message\",\"server_time\"", count: 2);
                // A dialog takes clicks once its opening transition has ended.
                for (int i = 0; i < 10 && UiConsole.Show().Contains("ClanMemberRequestDialog(Clone)"); i++)
                {
                    game.Click("ClanMemberRequestDialog(Clone)/closeButton");
                    game.Run(0.5f);
                }
                WaitForGone(game, "ClanMemberRequestDialog(Clone)");

                game.Click("clan_member_item[2]/editButton");
                string menu = game.WaitFor("buttonPrefab(Clone)[1]/buttonText  text \"Promote\"");
                // For the new member, the first button is Promote and the second takes no clicks.
                Assert.Contains("buttonPrefab(Clone)[2]  button (not interactable)", menu);
                game.Click("buttonLayoutGroup/buttonPrefab(Clone)[1]");
                game.WaitFor("titleText  text \"Promote member\"");
                // Confirms the promotion; the member's role then shows Elder.
                DismissMessages(game);
                game.WaitFor("clan_member_item[2]/playerRole  text \"Elder\"");

                game.Click("clan_member_item[2]/editButton");
                // The third button of the member's menu is Kick.
                game.WaitFor("buttonPrefab(Clone)[3]/buttonText  text \"Kick\"");
                game.Click("buttonLayoutGroup/buttonPrefab(Clone)[3]");
                // The second lets the kick prompt open before DismissMessages looks for its yes
                // button.
                game.Run(1f);
                DismissMessages(game);
                WaitForGone(game, "clan_member_item[2]");
                AssertLogged(game, "\"action\":\"kick_clan_member\"");

                // The edit dialog shows the clan's required rating (none), and saving keeps it.
                game.Click("editClanButton");
                // The edit dialog shows the clan's rating requirement as Any.
                game.WaitFor("ClanEditDialog(Clone)/requiredPVPRatingSwitch/label  text \"Any\"");
                UiConsole.Type("ClanEditDialog(Clone)/clanDescription", "We fly high");
                game.Click("ClanEditDialog(Clone)/mainButton");
                game.WaitFor("ClanDialog(Clone)/clanDescription  text \"We fly high\"");
                // The saved edit sends the required rating as "0"; .* skips the params that come
                // before it.
                game.WaitForServer("\"action\":\"edit_clan\",\"params\":.*\"clan_pvp_rating_required\":\"0\"");
                // The clan chat shows the replies as texts.
                game.WaitFor("accepted Newcomer " + requester.PlayerId + " into the clan.");
                // Both replies show in the clan chat as texts.
                game.WaitFor("declined the join request of Newcomer " + refused.PlayerId + ".");

                // After a restart neither the accepted nor the declined request is listed again.
                string loaded = "\"action\":\"get_player_clan\",\"server_time\"";
                // Counts the clan loads so far, so the wait after the relaunch needs a new one.
                int loads = Regex.Matches(game.ServerLog, loaded).Count;
                Engine.Reset();
                // The engine and the singletons are reset before Launch, so the client starts from
                // scratch against the same server.
                TaltaTix.Utilities.Singleton.ClearAllSingleton();
                game.Launch();
                // count: loads + 1 waits for the reload after the relaunch, not an earlier load.
                game.WaitForServer(loaded, count: loads + 1);
                game.Run(1f);
                game.Click("clanButton");
                game.WaitFor("ClanDialog(Clone)/clanName  text \"Hawks\"");
                game.Click("memberToggle");
                game.WaitFor("scrollRect/clan_member_item/playerName");
                game.Run(1f);
                // After the restart, the member tab shows no request notification and no request
                // dialog.
                Assert.DoesNotContain("tabController/clanMemberNotification", UiConsole.Show());
                Assert.DoesNotContain("ClanMemberRequestDialog(Clone)", UiConsole.Show());
            }
        }

        [Fact]
        public void K12RequestACardK13AClanmateDonatesAndIsDonatedToK14ClaimTheCardsByTheDonationLimitsAndExpiry()
        {
            string saves = Path.Combine(Path.GetTempPath(), "hope-clans-" + Guid.NewGuid().ToString("N"));
            // save_dir makes the server keep its data under this folder, whose players.json is
            // edited below.
            using (GameSession game = new GameSession("--save_dir " + saves))
            using (Peer mate = new Peer(Port(game, "game")))
            {
                game.StartAsGuest();
                game.Click("clanButton");
                game.WaitFor("ClansSearchDialog(Clone)/panelMessage");
                game.Click("buttonCreate");
                game.WaitFor("ClanCreationDialog(Clone)/mainButtonText");
                UiConsole.Type("ClanCreationDialog(Clone)/clanName", "Lions");
                UiConsole.Type("ClanCreationDialog(Clone)/clanDescription", "We roar");
                game.Click("mainButton");
                game.WaitFor("ClanDialog(Clone)/clanName  text \"Lions\"");
                string clanId = Regex.Match(game.ServerLog, @"""clan_id"":""(c\d+)"",""clan_name"":""Lions""").Groups[1].Value;
                AssertLogged(game, "roomAdd " + clanId);
                // The clan was made with the default type, so the clanmate's request joins it at
                // once.
                Assert.Equal("JOINED", (string)mate.Send("clan_join_request", new JObject { ["clan_id"] = clanId })["status"]);
                // Picks the clan member with role 0 as the player's own id, used below to send and
                // receive donations.
                string me = (string)mate.Send("get_clan_info", new JObject { ["clan_id"] = clanId })["clan"]["clan_members"].First(m => (int)m["role"] == 0)["player_id"];

                // K12: the legendary card, one of which a clanmate may give.
                game.Click("donationToggle");
                // Before a request the own row shows no request's parts, and the list no row template.
                string before = game.WaitFor("requestAvailablePanel/donationRequestButton  button");
                // Before the first request, the own row has no main button.
                Assert.DoesNotContain("mainButton", before);
                game.Click("donationRequestButton");
                string card = "DonationRequestCardSelectionDialog(Clone)/cardRenderController/scrollRect/Whirlwind (Long Sword)";
                game.WaitFor(card + "  button");
                game.Click(card);
                // The confirmation shows the card's rarity label before the request is sent.
                game.WaitFor("cardNameText  text \"<color=\\\"#eae297\\\">Legendary</color>\"");
                game.Click("DonationRequestCardConfirmationDialog(Clone)/okButton");
                // Prefix of the own request's received counter; each check appends the count and
                // the closing quote.
                string mine = "playerDonationRequestElement/requestInProgressPanel/cardReceivedAmountText  text \"Received: ";
                // After the request, the counter reads 0/1, and the hint to ask the clan is gone.
                Assert.DoesNotContain("You can ask your clan", game.WaitFor(mine + "0/1\""));
                WaitForGone(game, "DonationRequestCardSelectionDialog(Clone)");
                AssertLogged(game, "\"action\":\"request_card_donation\"");

                // K13 to me: the clanmate's card fills the request; a second one is over the request and refused.
                JObject donation = new JObject { ["requester_id"] = me, ["donor_id"] = mate.PlayerId, ["clan_id"] = clanId, ["card_amount"] = "1" };
                mate.Send("send_card_donation", (JObject)donation.DeepClone());
                game.WaitFor(mine + "1/1\"");
                // A second donation would go past the one card asked for, so the reply carries an
                // error.
                Assert.NotNull(mate.Reply("send_card_donation", (JObject)donation.DeepClone())["error"]);

                // K14: the claim dialog names the donor; the card is in the collection after.
                game.WaitFor("playerDonationRequestElement/requestInProgressPanel/mainButton/buttonText  text \"Claim\"");
                game.Click("playerDonationRequestElement/requestInProgressPanel/mainButton");
                // The claim dialog lists the donor with an amount of 1, and no bare row template
                // shows.
                Assert.DoesNotContain("cardDonorElementPrefab", game.WaitFor("donorElementRenderController/scrollRect/Newcomer " + mate.PlayerId + "/donateAmountText  text \"1\""));
                game.Click("DonationClaimDialog(Clone)/okButton");
                string claimed = game.WaitFor("waitingInfoText  text \"<color=#78BECD>Next request available in</color>\"");
                // After claiming, the counter and the Claim button are gone, and the wait text
                // shows.
                Assert.DoesNotContain("\"Claim\"", claimed);
                Assert.DoesNotContain("Received: ", claimed);
                // The server's reply gives ls-08 with an amount of 2.
                AssertLogged(game, "\"received_card\":{\"amount\":2,\"card_code\":\"ls-08\"");
                // A new request on the player's behalf right after claiming is refused.
                Assert.NotNull(mate.Reply("request_card_donation", new JObject { ["player_id"] = me, ["clan_id"] = clanId, ["card_code"] = "ls-01" })["error"]);

                // K13 from me: the clanmate's common card request takes at most half of it from one donor, for a reward.
                mate.Send("request_card_donation", new JObject { ["clan_id"] = clanId, ["card_code"] = "ls-01" });
                string row = "donationRequestRenderController/scrollRect/Newcomer " + mate.PlayerId + "_ls-01/mainButton";
                // The clanmate's ls-01 request shows in the player's list as 0 of 5 donated.
                game.WaitFor(row + "/buttonText  text \"Donate 0/5\"");
                game.Click(row);
                game.WaitFor(row + "/buttonText  text \"Donate 1/5\"");
                // The donation pays a reward of 5 soft currency, up from 0 after the clan's
                // creation.
                game.WaitFor("TopBar(Clone)/softCurrencyButton/buttonText  text \"5\"");
                // The daily donation count rises to 1 of 10.
                game.WaitFor("donationLimitText  text \"Donated today: <color=#78BECD>1</color>/10\"");

                // A day later my next request is open and the clanmate's request has expired: no more donations to it.
                int clanReplies = Regex.Matches(game.ServerLog, "\"action\":\"get_player_clan\",\"server_time\"").Count;
                // The server is stopped before players.json is edited, so a running server cannot
                // overwrite the change.
                game.StopServer();
                string file = Path.Combine(saves, "players.json");
                JObject save = JObject.Parse(File.ReadAllText(file));
                foreach (JToken member in save["clans"][clanId]["clan_members"])
                {
                    // Sets every member's last request time 25 hours back, as a UTC timestamp in
                    // the pattern the save uses.
                    member["request_card_ts"] = DateTime.UtcNow.AddHours(-25).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
                }
                File.WriteAllText(file, save.ToString());
                // Restarts the server on the same save folder, so it loads the edited times.
                game.StartServer("--save_dir " + saves);
                Engine.Reset();
                TaltaTix.Utilities.Singleton.ClearAllSingleton();
                game.Launch();
                game.WaitFor("MainMenuDialog(Clone)/clanButton");
                // The clan button opens my clan once the game has it.
                game.WaitForServer("\"action\":\"get_player_clan\",\"server_time\"", 20f, clanReplies + 1);
                game.Run(1f);
                game.Click("clanButton");
                game.WaitFor("ClanDialog(Clone)/leaveClanButton");
                game.Click("donationToggle");
                string screen = game.WaitFor("requestAvailablePanel/donationRequestButton");
                // The clanmate's expired request no longer shows in the donation list.
                Assert.DoesNotContain("_ls-01/mainButton", screen);
                // Reconnects as the clanmate without registering again.
                using (Peer again = new Peer(Port(game, "game"), mate.PlayerId))
                {
                    // The roles are swapped: the clanmate is now the requester and the player the
                    // donor.
                    donation["requester_id"] = mate.PlayerId;
                    donation["donor_id"] = me;
                    // Set explicitly, so Reply does not fill in the clanmate's id.
                    donation["player_id"] = me;
                    // Donating to the expired request returns an error.
                    Assert.NotNull(again.Reply("send_card_donation", donation)["error"]);
                }
            }
            // Deletes the save folder only after the session and the peer are disposed.
            Directory.Delete(saves, true);
        }

        // A second player on a connection of its own to the server stand-in's game port; requests name it unless they name another.
        private sealed class Peer : IDisposable
        {
            private readonly GameServerClient client;

            /// <summary>
            /// Without an id, a new user is registered in region US and its player_id is used; with
            /// an id, no registration happens.
            /// </summary>
            public Peer(int port, string playerId = null)
            {
                client = new GameServerClient(port);
                PlayerId = playerId ?? (string)Send("register_user", new JObject { ["region"] = "US" })["user"]["player_id"];
            }

            public string PlayerId { get; }

            public JToken Send(string action, JObject parameters)
            {
                // The given object is changed in place: player_id is filled with this peer's id
                // only when absent.
                parameters["player_id"] = parameters["player_id"] ?? PlayerId;
                // Returns what Call gives, which the tests index straight into for fields such as
                // status and clan.
                return client.Call(action, parameters);
            }

            public JObject Reply(string action, JObject parameters)
            {
                parameters["player_id"] = parameters["player_id"] ?? PlayerId;
                // Returns what Request gives as a JObject, which the tests check for an "error"
                // field when a call is meant to be refused.
                return client.Request(action, parameters);
            }

            public JObject Event(string action)
            {
                // Reads the named event from this peer's connection, as START_MATCH is read in the
                // sparring test.
                return client.Event(action);
            }

            public string CreateClan(string name, string country, int type, int ratingRequired = 0)
            {
                // Rating and type go as strings, and the description as empty.
                return (string)Send("create_clan", new JObject
                {
                    ["clan_name"] = name, ["clan_description"] = "", ["clan_badge"] = Badge, ["clan_country"] = country,
                    ["clan_pvp_rating_required"] = ratingRequired.ToString(), ["clan_type"] = type.ToString()
                })["clan"]["clan_id"];
            }

            public void Dispose()
            {
                // Closing the client ends this peer's connection.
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

            /// <summary>
            /// The peer is bound to one player id and one room; Say posts to that room as that
            /// player.
            /// </summary>
            public ChatPeer(int port, string playerId, string room)
            {
                this.playerId = playerId;
                Room = room;
                // Connects to the local chat port; a read that waits more than 10 seconds throws
                // instead of hanging the test.
                client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 };
                reader = new StreamReader(client.GetStream());
                // AutoFlush sends each command line as soon as it is written.
                writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                // Reads and discards the first line the port sends on connect, before any command
                // is written.
                reader.ReadLine();
                // Binding the player's uuid comes before joining the room, the same order the
                // client's own chat uses.
                writer.WriteLine("paramAdd uuid=" + playerId);
                writer.WriteLine("roomAdd " + room);
            }

            public string Room { get; }

            public void Say(string text)
            {
                // The command is "say", then the room, then the message as JSON.
                writer.WriteLine("say " + Room + " " + new JObject
                {
                    // The owner is named "Newcomer" plus the player id, as other players are shown
                    // in these tests.
                    ["action"] = "CHAT_SAY", ["user_message"] = text, ["role"] = 0, ["owner_id"] = playerId, ["owner_name"] = "Newcomer " + playerId
                }.ToString(Newtonsoft.Json.Formatting.None));
            }

            // The lines the room sent up to the first holding the text.
            public string ReadUntil(string text)
            {
                // Collects every line read, with its newline, so the result can be checked for the
                // masked text.
                string lines = "";
                string line;
                do
                {
                    // A closed connection gives null, and the Contains call below then throws; a
                    // silent port throws after the 10-second timeout.
                    line = reader.ReadLine();
                    lines += line + "\n";
                }
                while (!line.Contains(text));
                return lines;
            }

            public void Dispose()
            {
                // Disposing the client closes the connection that the reader and writer use.
                client.Dispose();
            }
        }
    }
}
