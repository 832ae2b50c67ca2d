/*
 * Drives game sessions through leaderboards, the rank ladder, profiles, match history, replays and
 * Facebook login and linking, checking both the screen dump and the server log.
 * PlayMatchAgainstANewOpponent plays whole PvP matches as two extra server clients, and
 * RecordedRound builds the replays they upload. This gives profiles, match history and replays
 * data without going through the battle UI. Small helpers parse dump lines of the form "path  kind
 * value" to read names, parent paths and the battle timer. Tests that use the Facebook login call
 * FB.LogOut before starting and in a finally block, so each starts and ends logged out.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Facebook.Unity;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UI.BattleFlow.Battle;
using TaltaTix.Hope.UI.Social;
using TrueSync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Jobs R1..R6, P1, P2, A3, A4: leaderboards, ranks, match history, profiles and Facebook, from the start against
    // the server stand-in.
    [Collection("Engine")]
    public class SocialTests
    {
        /// <summary>
        /// Path prefix of the unindexed leaderboard row, which the leaderboard assertions read.
        /// </summary>
        private const string Row = "leaderboard_item/";

        // A new guest past the opening story, on the main menu.
        private static void ReachMenu(GameSession game)
        {
            // StartAsGuest registers a new guest; the name wait allows 90 seconds because it
            // covers the whole start.
            game.StartAsGuest();
            // Matching only the start "Newcomer" accepts any numbered guest, such as "Newcomer
            // p1".
            game.WaitFor("MainMenuDialog(Clone)/playerProfilePanel/playerName  text \"Newcomer", 90f);
        }

        // The next start on this device registers another guest.
        private static void ReachMenuAsAnotherPlayer(GameSession game)
        {
            // Engine.Reset and clearing the singletons drop the running player. Deleting the
            // persistent data directory recursively removes what the last guest stored, so the
            // start in ReachMenu registers anew.
            Engine.Reset();
            Singleton.ClearAllSingleton();
            Directory.Delete(Engine.PersistentDataPath, true);
            ReachMenu(game);
        }

        /// <summary>
        /// Returns the name from the main menu's name line of a dump, so `…/playerName  text
        /// "Newcomer p1"` gives `Newcomer p1`. First throws when the dump has no such line.
        /// </summary>
        private static string PlayerName(string screen)
        {
            string line = screen.Split('\n').First(l => l.Contains("MainMenuDialog(Clone)/playerProfilePanel/playerName  text"));
            // The substring from the first quote keeps both quotes, and Trim then removes them.
            return line.Substring(line.IndexOf('"')).Trim('"');
        }

        // The path of the object holding the text, to click its siblings.
        private static string PathOf(string screen, string text)
        {
            // The first line containing the text is used. The two spaces separate a path from its
            // kind, and the last slash before them ends the parent's path, so a/row/label  text
            // "X" gives a/row/.
            string line = screen.Split('\n').First(l => l.Contains(text));
            line = line.Trim();
            return line.Substring(0, line.LastIndexOf('/', line.IndexOf("  ")) + 1);
        }

        // Runs the loop until the server has answered the action (that many times).
        private static void WaitForReply(GameSession game, string action, int count = 1, float seconds = 20f)
        {
            // "<- " marks the server's replies in its log, and Regex.Escape keeps the brace and
            // quotes literal. The count means that many replies in the whole log, not that many
            // new ones.
            game.WaitForServer(Regex.Escape("<- {\"action\":\"" + action + "\""), seconds, count);
            // Half a second more lets the game handle the reply after the server has logged it.
            game.Run(0.5f);
        }

        /// <summary>
        /// The global, seasonal player, seasonal clan and clan strength leaderboards each send
        /// their own request, and the new guest's own row shows with a score of 0.
        /// </summary>
        [Fact]
        public void TheLeaderboardsListPlayersAndClansPerTabWithTheOwnRow()
        {
            using (GameSession game = new GameSession())
            {
                ReachMenu(game);
                game.Click("rankingButton");
                WaitForReply(game, "get_global_leaderboard");
                // The rows stay while the list shows them, past the pool's rent time.
                game.Run(10f);
                string screen = game.WaitFor(Row + "playerContent/playerName  text \"Newcomer p1\"");
                Assert.Contains(Row + "playerContent/pvpScore  text \"0\"", screen);
                // The global list is requested from position "0".
                Assert.Contains("\"initial_position\":\"0\",", game.ServerLog);

                game.Click("tournamentTab");
                WaitForReply(game, "get_seasonal_player_score_leaderboard");
                game.WaitFor(Row + "playerContent/pvpScore  text \"0\"");
                // Another user is registered directly through the server and leads a clan, so the
                // seasonal clan list has a row to show.
                string leader = (string)GameServerClient.Send(game, "register_user", new JObject { ["region"] = "US" })["result"]["user"]["player_id"];
                GameServerClient.CreateClan(game, leader, "Owls");
                game.Click("clanToggle");
                WaitForReply(game, "get_seasonal_clan_score_leaderboard");
                screen = game.WaitFor(Row + "clanContent/clanNameText  text \"Owls\"");
                // A clan row shows none of a player's texts, nor the button to a player's profile.
                Assert.DoesNotMatch(@"leaderboard_item\S*/(playerName|pvpScore|profileButton)", screen);
                Assert.Contains(Row + "clanContent/clanBadgePrefabPlaceHolder/ClanBadge(Clone)/badgeImage", screen);
                // Switching to the PvP tab with the clan toggle on shows the clan strength list.
                game.Click("pvpTab");
                game.Click("clanToggle");
                WaitForReply(game, "get_clan_strength_leaderboard");
                // A toggle that is on stays on when clicked again.
                game.Click("clanToggle");
                // Read straight after the second click, the dump must still show the toggle on.
                Assert.Contains("LeaderboardDialog(Clone)/clanToggle  toggle on", UiConsole.Show());
            }
        }
    
        /// <summary>
        /// The first guest plays matches through the server to build profile stats. A second guest
        /// then sees its own fresh profile and opens the first guest's profile from the ranking.
        /// </summary>
        [Fact]
        public void AProfileShowsItsPlayersLevelRatingDeckAndStatsOwnOrFromALeaderboardRow()
        {
            using (GameSession game = new GameSession())
            {
                ReachMenu(game);
                string first = PlayerName(UiConsole.Show());
                // The player id is the name's last word, so "Newcomer p1" gives "p1".
                string firstId = first.Substring(first.LastIndexOf(' ') + 1);
                // Two matches, with 52 and then the default 37 damage done.
                PlayMatchAgainstANewOpponent(game, firstId, 52);
                PlayMatchAgainstANewOpponent(game, firstId);
                // A second account is created, so its name differs from the first.
                ReachMenuAsAnotherPlayer(game);
                string second = PlayerName(UiConsole.Show());
                Assert.NotEqual(first, second);

                game.Click("MainMenuDialog(Clone)/profileButton");
                string screen = game.WaitFor("PlayerProfileCurveItemPlayerData(Clone)/playerName  text \"" + second + "\"");
                // A player with no matches has a rating of 0.
                Assert.Contains("PlayerProfileCurveItemClanAndRating(Clone)/ratingValue  text \"0\"", screen);
                Assert.Contains("CardHolder(Clone)[1]/staminaText", screen);
                screen = game.WaitFor("/label  text \"Average stamina\"");
                // PathOf finds the stat's row from its label, and the value sibling in that row
                // must read 8.
                Assert.Contains(PathOf(screen, "/label  text \"Cards found\"") + "value  text \"8\"", screen);

                game.Click("PlayerProfileDialog(Clone)/backButton");
                game.Run(1f);
                game.Click("rankingButton");
                screen = game.WaitFor("/playerName  text \"" + first + "\"");
                // The ranking row that holds the first player's name gives the path to its profile
                // button.
                game.Click(PathOf(screen, "playerName  text \"" + first + "\"") + "profileButton");
                game.WaitFor("PlayerProfileCurveItemPlayerData(Clone)/playerName  text \"" + first + "\"");
                // The best damage done and avoided of its two matches, and each win's flawless round and close call.
                screen = game.WaitFor("/label  text \"Average stamina\"");
                // 52 is the larger of 52 and 37, and 17 is 52 / 3 in integer division from the
                // match report; each count of 2 is one per won match.
                foreach ((string stat, string value) in new[] { ("Most damage done", "52"), ("Most damage avoided", "17"), ("Flawless wins", "2"), ("Close calls", "2") })
                {
                    Assert.Contains(PathOf(screen, "/label  text \"" + stat + "\"") + "value  text \"" + value + "\"", screen);
                }
                // The stats request carries the API and client versions ahead of the password
                // field.
                Assert.Contains("\"action\":\"get_profile_stats\",\"params\":{\"apiVersion\":\"1\",\"client_version\":\"1.0.0\",\"passwd\"", game.ServerLog);
            }
        }
    
        /// <summary>
        /// The ladder lists ranks with their required rating and rewards, and GetPVPRankByRating
        /// places a rating in the rank whose threshold it reaches.
        /// </summary>
        [Fact]
        public void TheRankLadderShowsEachRankWithItsRatingAndRewardsAndARatingFallsInItsRank()
        {
            using (GameSession game = new GameSession())
            {
                ReachMenu(game);
                game.Click("rankPanelButton");
                string screen = game.WaitFor("PVPRankIconItem(Clone)[2]/rankRequired  text \"100\"");
                Assert.Contains("PVPRankIconItem(Clone)[1]/rankName  text \"Rank 1\"", screen);
                // Rank 1 shows a reward amount of 10, and clicking rank 2 shows 20.
                Assert.Contains("PVPRankRewardInfoPanel(Clone)/rewardAmount  text \"10\"", screen);
                // The reward lists start with a full row.
                Assert.Contains("cardContainer/containerRect/rewardItemRowPrefab(Clone)[1]/PVPRankCardRewardItem(Clone)[4]/prefabPlaceholder/CardHolder(Clone)/staminaText", screen);
                // The card list and the equipment list each fill their first row with at least
                // four items.
                Assert.Contains("equipmentContainer/containerRect/rewardItemRowPrefab(Clone)[1]/PVPRankEquipmentRewardItem(Clone)[4]/prefabPlaceholder/EquipmentHolder(Clone)", screen);
                game.Click("PVPRankIconItem(Clone)[2]");
                game.WaitFor("PVPRankRewardInfoPanel(Clone)/rewardAmount  text \"20\"");

                GameData data = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData;
                // Ratings 0 to 99 are rank 1, 100 starts rank 2, and 5000 is still rank 2.
                Assert.Equal(1, data.GetPVPRankByRating(0).Rank);
                Assert.Equal(1, data.GetPVPRankByRating(99).Rank);
                Assert.Equal(2, data.GetPVPRankByRating(100).Rank);
                Assert.Equal(2, data.GetPVPRankByRating(5000).Rank);
            }
        }
    
        // The other side of a played PvP match, as two more clients of the server stand-in: a new opponent and the
        // game's player each enqueue, play two rounds and end the match with the damage done and avoided in them; the
        // game's player wins, with a flawless first round and a close call in the second.
        private static string PlayMatchAgainstANewOpponent(GameSession game, string playerId, int damageDone = 37)
        {
            // Two clients on the game's server port, disposed at the end; mine acts as the game's
            // player by using its id.
            using (GameServerClient mine = new GameServerClient(game.GamePort))
            using (GameServerClient theirs = new GameServerClient(game.GamePort))
            {
                // The opponent is a new user in region US; the game shows it as "Newcomer " plus
                // this id.
                string opponent = (string)theirs.Call("register_user", new JObject { ["region"] = "US" })["user"]["player_id"];
                theirs.Call("enqueue_pvp_match", new JObject { ["player_id"] = opponent });
                // The opponent enqueues first and then the player. Only mine waits for
                // START_MATCH, and both sides then use its room_id and data.
                mine.Call("enqueue_pvp_match", new JObject { ["player_id"] = playerId });
                JToken match = mine.Event("START_MATCH");
                string room = (string)match["room_id"];
                // Each tuple holds a client, an id, a round-win flag and a damage value. The
                // player wins both rounds with damageDone, and the opponent loses with 5, so its
                // avoided damage is 5 / 3 = 1.
                foreach ((GameServerClient client, string id, string win, int damage) in new[] { (mine, playerId, "1", damageDone), (theirs, opponent, "0", 5) })
                {
                    for (int round = 0; round < 2; round++)
                    {
                        // Rounds upload as "0" and "1", each with a replay built from the match
                        // data for that round.
                        client.Call("upload_replay", new JObject
                        {
                            ["player_id"] = id, ["room_id"] = room, ["round"] = round.ToString(), ["round_win"] = win,
                            ["replay"] = RecordedRound((JObject)match["data"], playerId, opponent, round)
                        });
                    }
                    // battle_stats is sent as a JSON string, not as an object. flawless is true
                    // only for the winner, and damage_avoided is damage / 3, so 37 gives 12.
                    client.Call("end_pvp_match", new JObject
                    {
                        ["player_id"] = id, ["room_id"] = room, ["match_res"] = win,
                        ["battle_stats"] = new JObject { ["damage_done"] = damage, ["damage_avoided"] = damage / 3, ["flawless"] = win == "1", ["hp_remaining"] = new JArray(110, 8) }.ToString(Formatting.None)
                    });
                }
                // Returns the opponent's id so the tests can find its name on screen.
                return opponent;
            }
        }

        /// <summary>
        /// Reads the battle timer from a dump. Without a timer text it returns int.MaxValue, so a
        /// wait for a value below a given time keeps waiting.
        /// </summary>
        private static int Timer(string screen)
        {
            Match timer = Regex.Match(screen, "BattleDialog\\(Clone\\)/timerPanel/timerText  text \"(\\d+)\"");
            return timer.Success ? int.Parse(timer.Groups[1].Value) : int.MaxValue;
        }

        // The round's replay runs once its controls, held during the round's title, take clicks.
        private static string WaitForRound(GameSession game, int round, float seconds = 30f)
        {
            // After the round's title shows, the loop waits first for the speed button to stop
            // taking clicks and then to take them again, up to 20 seconds each, so the replay is
            // past the title.
            game.WaitFor("BattleDialog(Clone)/replayPanel/roundText  text \"Round " + round + "\"", seconds);
            foreach (bool takesClicks in new[] { false, true })
            {
                Stopwatch clock = Stopwatch.StartNew();
                // A missing button gives null, which never equals a bool, so that wait runs its
                // full 20 seconds.
                while (UnityEngine.Object.FindObjectOfType<SpeedReplayLoopButton>()?.IsInteractable() != takesClicks && clock.Elapsed.TotalSeconds < 20)
                {
                    game.Run(0.1f);
                }
            }
            // Returns the dump after half a second more of the running round.
            game.Run(0.5f);
            return UiConsole.Show();
        }

        /// <summary>
        /// Polls the timer every 0.2 seconds for up to 30 seconds. It then asserts the timer fell
        /// below the given value, with the dump as the failure message, and returns the new time.
        /// </summary>
        private static int WaitForTimerBelow(GameSession game, int seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (Timer(UiConsole.Show()) >= seconds && clock.Elapsed.TotalSeconds < 30)
            {
                game.Run(0.2f);
            }
            Assert.True(Timer(UiConsole.Show()) < seconds, UiConsole.Show());
            return Timer(UiConsole.Show());
        }

        // A round as the recording client uploads it: both players' battle data from the match, the round's seeds and
        // the lockstep's frame time; nobody played a card.
        private static string RecordedRound(JObject match, string playerId, string opponentId, int round)
        {
            // Both players' data come from the match data under each id, and the game's player is
            // marked as the master client.
            RoundReplayData replay = new RoundReplayData();
            foreach (string id in new[] { playerId, opponentId })
            {
                PlayerBattleData player = new PlayerBattleData(match[id].ToObject<MatchmakingUserData>());
                replay.CreatePlayerReplayData(player).SetIsMasterClient(id == playerId);
            }
            // Seeds follow from the round: round 0 gives 1, 1, 2 and round 1 gives 2, 8, 15.
            replay.SetSeed(round + 1, round * 7 + 1, round * 13 + 2);
            replay.SetNetworkFrameTime(FP.One / 50);
            // Serialized to the JSON string that upload_replay sends.
            return JsonConvert.SerializeObject(replay);
        }

        /// <summary>
        /// The match against a new opponent shows in the history with both names, 2 round wins and
        /// Victory. The test also checks both decks, the opponent's profile, a two-round replay
        /// with working controls, and a shared screenshot.
        /// </summary>
        [Fact]
        public void APlayedMatchIsListedWithItsDecksReplaysRoundByRoundAndSharesAScreenshotToFacebook()
        {
            using (GameSession game = new GameSession())
            {
                string name = LogInWithFacebook(game);
                // The Facebook account's name has the same "Newcomer" plus id form, so its last
                // word is the player id.
                string opponent = PlayMatchAgainstANewOpponent(game, name.Substring(name.LastIndexOf(' ') + 1));

                game.Click("matchHistoryButton");
                WaitForReply(game, "get_replay_summaries");
                // The rows stay while the list shows them, past the pool's rent time.
                game.Run(10f);
                string element = "MatchHistoryDialog(Clone)/renderController/scrollRect/replay_element/";
                string screen = game.WaitFor(element + "resultPanel/opponentInfo/userName  text \"Newcomer " + opponent + "\"");
                Assert.Contains(element + "resultPanel/playerInfo/userName  text \"" + name + "\"", screen);
                // winCount is 2 because the player won both uploaded rounds.
                Assert.Contains(element + "resultPanel/playerInfo/winCount  text \"2\"", screen);
                Assert.Contains(element + "resultPanel/battleWinStateHolder/resultText  text \"Victory\"", screen);

                game.Click(element + "deckButton");
                screen = game.WaitFor("MatchHistoryDialog(Clone)/detailPopup/gridLeft/CardHolder(Clone)[1]/staminaText");
                // Both deck grids show cards.
                Assert.Contains("MatchHistoryDialog(Clone)/detailPopup/gridRight/CardHolder(Clone)[1]/staminaText", screen);
                game.Click("MatchHistoryDialog(Clone)/detailPopup/opponentInfoButton");
                game.WaitFor("PlayerProfileCurveItemPlayerData(Clone)/playerName  text \"Newcomer " + opponent + "\"");

                // R5: watching replays the player's recorded rounds in the battle view, with its replay controls.
                game.Click("PlayerProfileDialog(Clone)/backButton");
                game.WaitFor(element + "watchButton");
                game.Click(element + "watchButton");
                WaitForReply(game, "get_match_replay");
                // The server's log line can come before the game has handled the reply.
                for (int i = 0; i < 100 && Singleton<ReplayManager>.Instance.MatchReplayData?.Replay == null; i++)
                {
                    game.Run(0.1f);
                }
                // Two uploaded rounds give two round replays.
                Assert.Equal(2, Singleton<ReplayManager>.Instance.MatchReplayData.Replay.Length);
                string panel = "BattleDialog(Clone)/replayPanel/";
                screen = WaitForRound(game, 1, 90f);
                Assert.Contains("BattleDialog(Clone)/opponentPanel/playerName  text \"Newcomer " + opponent + "\"", screen);
                // The first round has no previous-round button.
                Assert.DoesNotContain(panel + "roundButtonLeft", screen);
                game.Click(panel + "pauseButton");
                int time = Timer(UiConsole.Show());
                game.Run(3f);
                // While paused, three seconds of loop time leave the timer unchanged; once
                // unpaused, it must fall below that value.
                Assert.Equal(time, Timer(UiConsole.Show()));
                game.Click(panel + "pauseButton");
                WaitForTimerBelow(game, time);

                game.Click(panel + "roundButtonRight");
                screen = WaitForRound(game, 2);
                // The last round has no next-round button; going left and then right returns to
                // round 2.
                Assert.DoesNotContain(panel + "roundButtonRight", screen);
                game.Click(panel + "roundButtonLeft");
                WaitForRound(game, 1);
                game.Click(panel + "roundButtonRight");
                WaitForRound(game, 2);
                game.Click(panel + "speedLoopButton");
                game.Click(panel + "speedLoopButton");
                // Two clicks of the speed loop give a time scale of 3.
                Assert.Equal(3f, UnityEngine.Time.timeScale);
                Assert.DoesNotContain(game.Errors, e => e.Contains("SoundManager.Play")); // each click plays its sound

                // R6: sharing pauses the replay and uploads its screenshot and share page to the bucket; the page's link goes to
                // Facebook.
                game.Click(panel + "shareButton");
                // Sharing pauses the replay immediately, before the screenshot dialog shows.
                Assert.True(Singleton<ReplayManager>.Instance.IsPaused);
                game.WaitFor("CameraToScreenshotDialog(Clone)/shareButton");
                // The server logs each bucket upload. The jpg's name carries a p-numbered id and
                // its byte count, and the html file follows the same naming.
                game.WaitForServer(@"s3 stored hope-screenshots/HopeScreenshot_p\d+_[\d_-]+\.jpg \(\d+ bytes\)");
                game.WaitForServer(@"s3 stored hope-screenshots/HopeScreenshot_p\d+_[\d_-]+\.html");
                bool shared = false;
                // Subscribed before the click; the click raises ShareSuccess before it returns, as
                // the assert right after it requires.
                UnityEngine.Object.FindObjectOfType<SocialScreenshotShareButton>().ShareSuccess += () => shared = true;
                game.Click("CameraToScreenshotDialog(Clone)/shareButton");
                Assert.True(shared);
                game.Click("CameraToScreenshotDialog(Clone)/backButton");
                game.Click(panel + "pauseButton");
                // The pause button resumes the replay after the screenshot dialog closes.
                Assert.False(Singleton<ReplayManager>.Instance.IsPaused);

                // The last round ends with the match's result and damage; the replay starts over until its back button leads to
                // the history.
                screen = game.WaitFor("BattleResultDialog(Clone)/resultNextButton", 180f);
                // The result shows the default 37 damage done and 37 / 3 = 12 avoided.
                Assert.Contains("BattleResultDialog(Clone)/damageDoneValue  text \"37\"", screen);
                Assert.Contains("BattleResultDialog(Clone)/damageAvoidedValue  text \"12\"", screen);
                game.Click("resultNextButton");
                WaitForRound(game, 1, 60f);
                game.Click(panel + "backButton");
                game.WaitFor(element + "watchButton", 60f);
                // Leaving the replay restores a time scale of 1.
                Assert.Equal(1f, UnityEngine.Time.timeScale);
            }
        }
    
        /// <summary>
        /// The character tab refuses the name "No" with an invalid-name dialog and keeps the old
        /// name. A valid name with the female appearance costs 50 gems.
        /// </summary>
        [Fact]
        public void TheCharacterTabChangesAppearanceAndNameForGemsAndRefusesAnInvalidName()
        {
            using (GameSession game = new GameSession())
            {
                ReachMenu(game);
                game.Click("shopButton");
                game.WaitFor("ShopDialog(Clone)/tabPanel/characterTab");
                game.Click("characterTab");
                string panel = "CharacterShopPanel(Clone)/";
                game.WaitFor(panel + "maleToggle  toggle on");
                game.Click(panel + "editNameButton");
                UiConsole.Type(panel + "nameInput", "No");
                game.Run(0.5f);
                game.WaitFor("CommonModalDialog(Clone)/titleText  text \"Invalid name\"");
                // After the refusal, the input goes back to the current name.
                Assert.Contains(panel + "nameInput  input \"Newcomer p1\"", UiConsole.Show());
                game.Click("CommonModalDialog(Clone)/yesButton");

                game.Click(panel + "editNameButton");
                UiConsole.Type(panel + "nameInput", "Hero Knight");
                game.Click(panel + "femaleToggle");
                // Turning one gender toggle on turns the other off.
                Assert.Contains(panel + "maleToggle  toggle off", UiConsole.Show());
                game.Click(panel + "okButton/buyButton");
                // The confirmation shows the cost of 50.
                game.WaitFor("CommonModalDialog(Clone)/currencyAmount  text \"50\"");
                game.Click("CommonModalDialog(Clone)/yesButton");
                WaitForReply(game, "change_character_appearance");
                // The request carries the female gender and its face preset.
                Assert.Contains("\"face_preset\":\"face_02\",\"gender\":\"ch_gender_f\"", game.ServerLog);
                game.Click("ShopDialog(Clone)/topBarPlaceHolder/TopBar(Clone)/backButton");
                string screen = game.WaitFor("MainMenuDialog(Clone)/playerProfilePanel/playerName  text \"Hero Knight\"");
                // The asserts imply the guest's 100 gems less the 50 spent.
                Assert.Contains("MainMenuDialog(Clone)/hardCurrencyButton/buttonText  text \"50\"", screen);
            }
        }

        // From the title screen, signed in with the Facebook stand-in's test user; past the opening story if there is one.
        private static string LogInWithFacebook(GameSession game)
        {
            // Launch stops at the title screen instead of starting as a guest, so the social login
            // button can be clicked.
            game.Launch();
            game.WaitFor("TitleDialog(Clone)/loginGroup", 90f);
            game.Click("socialLoginButton");
            game.WaitFor("MainMenuDialog(Clone)/playerProfilePanel/playerName  text \"Newcomer", 90f);
            // Until its first checkpoint is saved, the quest tutorial opens with its story once the menu is shown.
            if (!game.ServerLog.Contains("\"checkpoint_id\":\"start_tutorialText_mainmenu\""))
            {
                // Skipping saves the tutorial checkpoint, and waiting for the reply puts it in the
                // server log, which a later login in the same session checks.
                game.WaitFor("StorytellingDialog(Clone)/skipButton");
                game.Run(1f);
                game.Click("skipButton");
                WaitForReply(game, "save_tutorial_checkpoint");
                game.Run(1f);
            }
            // Returns the name shown on the main menu.
            return PlayerName(UiConsole.Show());
        }

        /// <summary>
        /// A first Facebook login finds no user and registers one with the Facebook id. After a
        /// device reset the same id finds that account, giving two lookups and one registration.
        /// </summary>
        [Fact]
        public void FacebookLoginRegistersAnUnknownUserAndFindsTheirAccountOnAnotherDevice()
        {
            FB.LogOut();
            try
            {
                using (GameSession game = new GameSession())
                {
                    string name = LogInWithFacebook(game);
                    // The lookup by Facebook id is answered with error code 4005 before the
                    // registration.
                    Assert.Contains("\"error\":{\"error_code\":4005", game.ServerLog);
                    Assert.Matches("register_user\",\"params\":\\{[^}]*\"facebook_id\":\"100000000000001\"", game.ServerLog);

                    Engine.Reset();
                    Singleton.ClearAllSingleton();
                    // The same reset as in ReachMenuAsAnotherPlayer, plus a Facebook logout, so
                    // the next login starts with nothing stored on the device.
                    Directory.Delete(Engine.PersistentDataPath, true);
                    FB.LogOut();
                    // The same name shows that the second login found the first account.
                    Assert.Equal(name, LogInWithFacebook(game));
                    Assert.Equal(2, Regex.Matches(game.ServerLog, "-> \\{\"action\":\"get_user\",\"params\":\\{[^}]*\"facebook_id\"").Count);
                    Assert.Single(Regex.Matches(game.ServerLog, "-> \\{\"action\":\"register_user\""));
                }
            }
            finally
            {
                // Logging out in finally, even when an assert fails, leaves the next test logged
                // out of Facebook.
                FB.LogOut();
            }
        }
    
        /// <summary>
        /// Opens the settings and then the Facebook dialog, running one second after each opens
        /// before the next click.
        /// </summary>
        private static void OpenFacebookSettings(GameSession game)
        {
            game.Click("settingsButton");
            game.WaitFor("NewSettingDialog(Clone)/loginWithFacebookButton  button");
            game.Run(1f);
            game.Click("loginWithFacebookButton");
            game.WaitFor("LoginWithFacebookDialog(Clone)/connectToFacebookButton  button");
            game.Run(1f);
        }

        /// <summary>
        /// The guest links Facebook, unlinks it and links it again. Connecting the same Facebook id
        /// as a new guest then asks to switch: no keeps the new guest, and yes restarts as the
        /// first guest.
        /// </summary>
        [Fact]
        public void AGuestLinksAndUnlinksFacebookAndLinkingAnIdOfAnotherAccountAsksToSwitch()
        {
            FB.LogOut();
            try
            {
                using (GameSession game = new GameSession())
                {
                    ReachMenu(game);
                    string first = PlayerName(UiConsole.Show());
                    OpenFacebookSettings(game);
                    Assert.Contains("connectToFacebookButtonText  text \"Connect\"", UiConsole.Show());
                    game.Click("connectToFacebookButton");
                    WaitForReply(game, "link_account");
                    game.WaitFor("loginWithFacebookButton/buttonText  text \"Log out of Facebook\"");
                    Assert.Contains("\"result\":{\"player_id\":null}", game.ServerLog);

                    game.Click("loginWithFacebookButton");
                    game.WaitFor("connectToFacebookButtonText  text \"Disconnect\"");
                    game.Run(1f);
                    game.Click("connectToFacebookButton");
                    game.WaitFor("CommonModalDialog(Clone)/titleText  text \"Unlink account\"");
                    game.Click("CommonModalDialog(Clone)/yesButton");
                    WaitForReply(game, "unlink_account");
                    game.WaitFor("loginWithFacebookButton/buttonText  text \"Log in with Facebook\"");
                    // Unlinking also logs out of Facebook.
                    Assert.False(FB.IsLoggedIn);

                    game.Click("loginWithFacebookButton");
                    game.WaitFor("LoginWithFacebookDialog(Clone)/connectToFacebookButton  button");
                    game.Run(1f);
                    game.Click("connectToFacebookButton");
                    // The relink produces the second link_account reply.
                    WaitForReply(game, "link_account", 2);
                    FB.LogOut();
                    // Logging out before the reset makes the new guest connect again to the same
                    // Facebook id.
                    ReachMenuAsAnotherPlayer(game);
                    OpenFacebookSettings(game);
                    game.Click("connectToFacebookButton");
                    game.WaitFor("CommonModalDialog(Clone)/titleText  text \"Account already linked\"");
                    // Refused, the switch fails the connection and leaves the player here; confirmed, the game restarts as
                    // the account of that id.
                    game.Click("CommonModalDialog(Clone)/noButton");
                    game.WaitFor("CommonModalDialog(Clone)/messageText  text \"Failed to connect. Please try again.\"");
                    game.Run(1f);
                    game.Click("CommonModalDialog(Clone)/yesButton");
                    game.WaitGone("CommonModalDialog(Clone)");
                    game.Click("connectToFacebookButton");
                    game.WaitFor("CommonModalDialog(Clone)/titleText  text \"Account already linked\"");
                    game.Click("CommonModalDialog(Clone)/yesButton");
                    game.WaitFor("TitleDialog(Clone)");
                    game.WaitGone("TitleDialog(Clone)");
                    game.WaitFor("MainMenuDialog(Clone)/playerProfilePanel/playerName  text \"" + first + "\"");
                    // The new guest's attempts add no link_account reply to the first guest's two.
                    Assert.Equal(2, Regex.Matches(game.ServerLog, "<- \\{\"action\":\"link_account\"").Count);
                }
            }
            finally
            {
                FB.LogOut();
            }
        }
    
        /// <summary>
        /// A user registered with a friend's Facebook id gives the friends list a second player
        /// row. Connecting from the not-connected dialog links the account, and the next visit
        /// opens the list directly.
        /// </summary>
        [Fact]
        public void TheFriendsLeaderboardRanksTheFacebookFriendsWhoPlayAfterTheNotConnectedDialogConnects()
        {
            FB.LogOut();
            try
            {
                using (GameSession game = new GameSession())
                {
                    ReachMenu(game);
                    // This id is one of the two friend ids that the friends request sends.
                    GameServerClient.Send(game, "register_user", new JObject { ["region"] = "US", ["facebook_id"] = "100000000000002" });
                    game.Click("socialButton");
                    game.WaitFor("SocialNotConnectedDialog(Clone)/description  text \"Connect to Facebook to see your friends and save your progress.\"");
                    game.Click("SocialNotConnectedDialog(Clone)/connectToFacebookButton");
                    WaitForReply(game, "get_friend_leaderboard");
                    // The rows stay while the list shows them, past the pool's rent time.
                    game.Run(10f);
                    string rows = "SocialFriendsListDialog(Clone)/leaderboardPanel/";
                    string screen = game.WaitFor("leaderboard_item[2]/playerContent/playerName");
                    Assert.Contains("\"friend_ids\":\"[\\\"100000000000002\\\",\\\"100000000000003\\\"]\"", game.ServerLog);
                    // Counts the "Newcomer p" rows under the list, indexed or not; two are
                    // expected.
                    Assert.Equal(2, Regex.Matches(screen, Regex.Escape(rows) + @"(.*/)?leaderboard_item(\[\d\])?/playerContent/playerName  text ""Newcomer p\d+""").Count);
                    // Connecting linked the account, so the list asks with the player's id, and the next visit opens it again.
                    Assert.Contains("\"action\":\"link_account\"", game.ServerLog);
                    // The request carries the player's own Facebook id.
                    Assert.Matches("get_friend_leaderboard\",\"params\":\\{[^}]*\"facebook_id\":\"100000000000001\"", game.ServerLog);
                    game.Click("SocialFriendsListDialog(Clone)/topBar/backButton");
                    game.WaitGone("SocialFriendsListDialog(Clone)");
                    game.Click("socialButton");
                    // The second visit requests the list again, making two get_friend_leaderboard
                    // replies in all.
                    WaitForReply(game, "get_friend_leaderboard", 2);
                    game.WaitFor("SocialFriendsListDialog(Clone)/leaderboardPanel");
                    // The second visit logs no "Social ID mismatch" error.
                    Assert.DoesNotContain(game.Errors, e => e.Contains("Social ID mismatch"));
                }
            }
            finally
            {
                FB.LogOut();
            }
        }
    }
}
