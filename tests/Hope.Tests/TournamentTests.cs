/*
 * Exercises clan tournaments end to end. GameSession runs the client and the server,
 * GameServerClient sends raw requests as other players, and SecondPlayer drives a second client
 * through typed commands. The helpers build state in order: StartAsGuest and StartInClan make the
 * game's own player, Register and Rival add clans and registrations, Relaunch restarts the client
 * and optionally the server with options such as --today_offset, and OpenTournament opens the
 * dialog. Two tests skip the running game: one builds tournament data from JSON and checks phase
 * and round, the other calls scoring handlers on fighters assembled by reflection from
 * uninitialized objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaltaTix.Backend;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.PlayerBattleStates;
using TaltaTix.Hope.MainGameplay.Tournament;
using TaltaTix.Hope.MainGameplay.Tournament.ScoringHandlers;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Utilities;
using UnityEngine;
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
        /// <summary>
        /// Path prefix of the overview's content panel; the tests append the child for the current
        /// phase, such as Registration, Started or Result.
        /// </summary>
        private const string Overview = Dialog + "/contentParent/TournamentOverview(Clone)/contentPanel/";
        /// <summary>
        /// Card slots of the battle dialog, addressed on screen with an index such as [1].
        /// </summary>
        private const string Cards = "BattleDialog(Clone)/PlayerCardPanel/cardHolderPrefab(Clone)";

        [Fact]
        public void T1TheOverviewShowsRegistrationAndAfterTheEndTheResult()
        {
            using (GameSession game = new GameSession())
            {
                // Registration is open on the server's real today; the later relaunch with offset
                // -4 puts the server past the end, so the overview swaps to its Result panel.
                StartInClan(game, "Blades");
                OpenTournament(game);
                game.WaitFor(Overview + "TournamentOverviewRegistration(Clone)/tournamentNameText  text \"First Tournament\"");
                game.Click("rulesTab");
                game.WaitFor("/subContentText  text \"Stamina refills at 150% of the normal speed.\"");
                game.Click("overviewTab");
                game.WaitFor(Overview + "TournamentOverviewRegistration(Clone)/tournamentNameText  text \"First Tournament\"");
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
                // The leader is a separate player made by raw request; the game's own player then
                // joins that clan and starts as an ordinary member.
                string leader = (string)GameServerClient.Send(game, "register_user", new JObject { ["region"] = "US" })["result"]["user"]["player_id"];
                string clan = GameServerClient.CreateClan(game, leader, "Shields");
                string me = CurrentPlayer.Profile.PlayerId;
                Assert.Equal("JOINED", (string)GameServerClient.Send(game, "clan_join_request", new JObject { ["player_id"] = me, ["clan_id"] = clan })["result"]["status"]);
                // With null the server keeps running and only the client restarts, so it loads the
                // new membership.
                Relaunch(game, null);
                OpenTournament(game);
                game.Click("registerButton");
                game.WaitFor("titleText  text \"Unable to register\"");

                // After promotion to CoLeader the same click succeeds and the overview moves to
                // its pending content.
                GameServerClient.Send(game, "change_member_role", new JObject { ["requester_player_id"] = leader, ["change_role_player_id"] = me, ["new_role"] = "CoLeader" });
                Relaunch(game, null);
                OpenTournament(game);
                game.Click("registerButton");
                game.WaitFor(Overview + "TournamentOverviewStarted(Clone)/pendingContent");
                Assert.Contains("REGISTERED_TOURNAMENT", game.ServerLog);

                // Registered alone, the clan is left out once the tournament starts: the running round shows it the
                // tournament it is not in, with no exception, and the dialog's back closes it.
                Relaunch(game, "--today_offset -1");
                // Logged gathers everything written during the callback, so the check below can
                // look for any exception text in it.
                string log = GameSession.Logged(() =>
                {
                    OpenTournament(game);
                    game.WaitFor(Overview + "TournamentOverviewResult(Clone)/tournamentDescText  text \"" + "tournament/overview/tournament-started-not-registered".Get() + "\"");
                    game.Click(Dialog + "/backButton");
                    game.WaitGone(Dialog);
                });
                Assert.DoesNotContain("Exception", log);

                // With a second clan registered while registration is open again, the round shows the clan battle.
                Relaunch(game, "");
                // The empty option string just above restarts the server without an offset, so
                // registration is open again; Register with null makes Blades under a new player
                // and registers it.
                Register(game, null, "Blades");
                // Two days on, the round shown pairs the player's clan Shields with the newly
                // registered Blades.
                Relaunch(game, "--today_offset -2");
                OpenTournament(game);
                game.WaitFor(Overview + "TournamentOverviewStarted(Clone)/battleContent/playerClanName  text \"Shields\"");
            }
        }

        // Players of the two clans that meet in the round (the rival a second start) queue from the battle button; the
        // server pairs them and starts the tournament match, cancelling leaves the queue. The battle shows the player's
        // live tournament score; its end gives the player the rules' points plus the battle's, which the result's clan
        // panel adds to the clan's and the tournament dialog, opened again, shows.
        [Fact]
        public void T3RivalClansFightATournamentBattleAndItsPointsReachTheClan()
        {
            using (GameSession game = new GameSession())
            using (SecondPlayer rival = new SecondPlayer(Path.Combine(Path.GetTempPath(), "hope-rival-" + Guid.NewGuid().ToString("N"))))
            {
                // mine is the id of the clan Blades founded by the game's own player.
                string mine = StartInClan(game, "Blades");
                string me = CurrentPlayer.Profile.PlayerId;
                // The rival client starts once only to register a guest; its id is then read from
                // the last register_user reply in the server log.
                rival.Start();
                rival.WaitFor(game, "TitleDialog(Clone)/loginGroup");
                rival.Type("click startGameButton");
                rival.WaitFor(game, "MainMenuDialog(Clone)/softCurrencyButton");
                rival.Stop();
                string rivalId = Regex.Matches(game.ServerLog, "<- \\{\"action\":\"register_user\".*?\"player_id\":\"([^\"]+)\"").Last().Groups[1].Value;
                // Both clans register while the server is still on today, before the offset moves
                // it into the first round.
                Register(game, rivalId, GameServerClient.CreateClan(game, rivalId, "Shields"));
                Register(game, me, mine);
                Relaunch(game, "--today_offset -1");
                OpenTournament(game);

                // The first queue is cancelled to check the dequeue request; the battle button
                // must then show its active state again.
                game.Click("TournamentOverviewStarted(Clone)/battleButton");
                game.WaitFor("MatchmakingDialog(Clone)/cancelMatchmakingButton");
                game.WaitForServer("<- \\{\"action\":\"enqueue_tournament_match\"");
                game.Run(1f);
                game.Click("cancelMatchmakingButton");
                game.WaitGone("MatchmakingDialog");
                Assert.Contains("-> {\"action\":\"dequeue_tournament_match\"", game.ServerLog);
                game.WaitFor(Overview + "TournamentOverviewStarted(Clone)/battleButton/activateObject");

                // On its second start the rival first skips the storytelling tutorial, then opens
                // the tournament and confirms the modal before queueing.
                rival.Start();
                rival.WaitFor(game, "StorytellingDialog(Clone)/skipButton");
                rival.Type("click skipButton");
                rival.Type("click tournamentButton");
                rival.WaitFor(game, "TournamentOverviewStarted(Clone)/battleButton/activateObject");
                rival.Type("click CommonModalDialog(Clone)/yesButton");
                rival.Type("wait 1");
                rival.Type("click TournamentOverviewStarted(Clone)/battleButton");
                // Both players queue close together so the server pairs them; the score text at 0
                // shows that the battle dialog is up, with 90 seconds allowed.
                game.Click("TournamentOverviewStarted(Clone)/battleButton");
                game.WaitFor("BattleDialog(Clone)/tournamentScoreText  text \"0\"", 90f);
                // Exactly two START_TOURNAMENT_MATCH events must appear in the server log for this
                // match.
                Assert.Equal(2, Regex.Matches(game.ServerLog, "<- \\{\"action\":\"START_TOURNAMENT_MATCH\"").Count);

                DateTime end = DateTime.UtcNow.AddSeconds(400);
                // The loop runs until the result dialog appears and fails after 400 seconds with
                // the screen in the message; on each pass the game clicks the first slot shown as
                // a button, the rival clicks its next slot, and half a second passes.
                for (int turn = 0; !UiConsole.Show().Contains("BattleResultDialog(Clone)/resultNextButton"); turn++)
                {
                    Assert.True(DateTime.UtcNow < end, "The match did not end. Screen:\n" + UiConsole.Show());
                    Match playable = Regex.Match(UiConsole.Show(), Regex.Escape(Cards) + @"\[(\d)\]  button\n");
                    if (playable.Success)
                    {
                        game.Click(Cards + "[" + playable.Groups[1].Value + "]");
                    }
                    // turn % 5 + 1 cycles through the slots: turn 0 clicks [1], turn 4 clicks [5],
                    // turn 5 clicks [1] again.
                    rival.Type($"click {Cards}[{turn % 5 + 1}]");
                    game.Run(0.5f);
                }

                // The server adds the battle's points by its result (win 3, lose 1, draw 2) to the rules' points sent.
                Match sent = Regex.Match(game.ServerLog, "-> \\{\"action\":\"end_tournament_match\".*?\"match_res\":\"(\\d)\",.*?\"player_id\":\"" + me + "\",\"points_earned\":\"(\\d+)\"");
                Match reply = Regex.Match(game.ServerLog, "\"clan_member\":\\{\"clan_id\":\"" + mine + "\".*?\"points_earned\":(\\d+)\\},\"clan_total_score\":(\\d+)");
                Assert.True(sent.Success && reply.Success, game.ServerLog);
                // The array maps match_res 0 to 1, 1 to 3 and 2 to 2; for example match_res 1 with
                // 4 rule points gives 4 + 3 = 7, which must equal the reply's points_earned.
                int points = int.Parse(sent.Groups[2].Value) + new[] { 1, 3, 2 }[int.Parse(sent.Groups[1].Value)];
                Assert.Equal(points.ToString(), reply.Groups[1].Value);
                string clanScore = reply.Groups[2].Value;
                // The result dialog shows the player's points first, then, after Next, the clan
                // panel with the total from the reply.
                game.WaitFor("BattleResultDialog(Clone)/score  text \"" + points + "\"");
                game.Click("resultNextButton");
                game.WaitFor("BattleResultDialog(Clone)/clanPanelRoot");
                game.WaitFor("BattleResultDialog(Clone)/clanTournamentScore  text \"" + clanScore + "\"");
                game.WaitFor("BattleResultDialog(Clone)/clanName  text \"Blades\"");
                game.Click("resultNextButton");
                // Back on the overview, the clan score must equal the same total, with up to 60
                // seconds allowed, and the contribution list must show the player's points.
                game.WaitFor(Overview + "TournamentOverviewStarted(Clone)/battleContent/playerClanScore  text \"" + clanScore + "\"", 60f);
                game.Click("contributionButton");
                game.WaitFor("/player_score_row_item/tournamentScoreText  text \"" + points + "\"");
            }
        }

        // The server's tournament matches: players of clans that meet in the running round are paired, a player whose clan is
        // not in the tournament (as the odd clan left out, the last registered, is not) is refused, and a match ends once for
        // each of its players.
        [Fact]
        public void TournamentMatchesPairTheRoundsRivalClansAndEndOncePerPlayer()
        {
            using (GameSession game = new GameSession())
            {
                // Four new players each found one clan, ids[i] leading clans[i]; only the first
                // three register, so Axes is outside the tournament.
                string[] ids = Enumerable.Range(0, 4).Select(i => (string)GameServerClient.Send(game, "register_user", new JObject { ["region"] = "US" })["result"]["user"]["player_id"]).ToArray();
                string[] clans = new[] { "Blades", "Shields", "Spears", "Axes" }.Select((name, i) => GameServerClient.CreateClan(game, ids[i], name)).ToArray();
                for (int i = 0; i < 3; i++)
                {
                    Register(game, ids[i], clans[i]);
                }
                game.StopServer();
                // One day on, round 1 is running with the three registered clans.
                game.StartServer("--today_offset -1");
                using (GameServerClient blades = new GameServerClient(game.GamePort), shields = new GameServerClient(game.GamePort), spears = new GameServerClient(game.GamePort), axes = new GameServerClient(game.GamePort))
                {
                    // Round 1 of three clans: Spears, the last registered, is left out, Blades meets Shields.
                    Assert.Equal(400, (int)axes.Request("enqueue_tournament_match", new JObject { ["player_id"] = ids[3] })["error"]["error_code"]);
                    // Both refused players get error code 400 on enqueue, while Blades and Shields
                    // each get a result.
                    Assert.Equal(400, (int)spears.Request("enqueue_tournament_match", new JObject { ["player_id"] = ids[2] })["error"]["error_code"]);
                    Assert.NotNull(blades.Request("enqueue_tournament_match", new JObject { ["player_id"] = ids[0] })["result"]);
                    Assert.NotNull(shields.Request("enqueue_tournament_match", new JObject { ["player_id"] = ids[1] })["result"]);
                    // Shields queued last, yet its event names Blades as the opponent, and both
                    // events must carry the same room id.
                    JObject match = shields.Event("START_TOURNAMENT_MATCH");
                    Assert.Equal(ids[0], (string)match["opponent_id"]);
                    Assert.Equal((string)match["room_id"], (string)blades.Event("START_TOURNAMENT_MATCH")["room_id"]);

                    // One end request is reused: as Spears, outside the match, it fails; as
                    // Shields it returns the 2 rule points plus 3 for match_res 1; sent again for
                    // Shields it fails, so each player ends a match only once.
                    JObject end = new JObject { ["room_id"] = match["room_id"], ["match_res"] = "1", ["points_earned"] = "2" };
                    end["player_id"] = ids[2];
                    Assert.Equal(400, (int)spears.Request("end_tournament_match", end)["error"]["error_code"]);
                    end["player_id"] = ids[1];
                    Assert.Equal(2 + 3, (int)shields.Request("end_tournament_match", end)["result"]["rewards"]["points_earned"]);
                    Assert.Equal(400, (int)shields.Request("end_tournament_match", end)["error"]["error_code"]);
                }
            }
        }

        [Fact]
        public void T4TheStandingsListTheRegisteredClansAndARowOpensItsClan()
        {
            using (GameSession game = new GameSession())
            {
                // Register with null makes Shields under a new player and returns its id for the
                // log check at the end.
                string mine = StartInClan(game, "Blades");
                string other = Register(game, null, "Shields");
                Register(game, CurrentPlayer.Profile.PlayerId, mine);
                Relaunch(game, "--today_offset -1");
                OpenTournament(game);
                game.Click("leaderboardTab");
                // The screen from the first wait is kept so the Shields row's path can be read
                // from it.
                string screen = game.WaitFor("/clanNameText  text \"Shields\"");
                game.WaitFor("/clanNameText  text \"Blades\"");
                // The trimmed line up to /clanNameText is the row's path, and /infoButton is
                // appended to it; the assertion requires Click's reply to begin with clicked.
                string row = screen.Split('\n').First(line => line.Contains("/clanNameText  text \"Shields\"")).Trim();
                Assert.StartsWith("clicked", game.Click(row.Substring(0, row.IndexOf("/clanNameText")) + "/infoButton"));
                game.Run(1f);
                // The request must carry the Shields clan id, so the row opened is the one clicked
                // and not the player's own clan.
                Assert.Contains("\"action\":\"get_clan_info\",\"params\":{\"apiVersion\":\"1\",\"clan_id\":\"" + other + "\"", game.ServerLog);
            }
        }

        // The player loses one battle of round 1 and draws another: the clan loses the round and wins none of the three.
        [Fact]
        public void T5TheContributionsAndTheSummaryShowTheClansMembersAndRounds()
        {
            using (GameSession game = new GameSession())
            {
                string mine = StartInClan(game, "Blades");
                string me = CurrentPlayer.Profile.PlayerId;
                // Rival registers Shields under a new player before the game's own clan registers,
                // so the two clans meet in round 1.
                string rival = Rival(game);
                Register(game, me, mine);
                Relaunch(game, "--today_offset -1");
                // By Battle's codes, the player loses (0) to a rival win (1), then draws (2)
                // against a rival draw.
                Battle(game, me, 0, rival, 1);
                Battle(game, me, 2, rival, 2);
                OpenTournament(game);
                game.Click("contributionButton");
                game.WaitFor("TournamentContributionDialog(Clone)/enemyClanName  text \"Shields\"");
                game.WaitFor("/player_score_row_item/playerNameText  text \"" + CurrentPlayer.Profile.Name + "\"");
                game.Click("TournamentContributionDialog(Clone)/closeButton");

                game.Click("summaryTab");
                // Row [3] with round number 3 shows that the summary lists all three rounds.
                game.WaitFor("SummaryResult(Clone)/renderController/scrollRect/summary_result_row[3]/roundNumber  text \"3\"");
                game.Click("mVPSubTab");
                game.WaitFor("TournamentSummary(Clone)/contentParent/SummaryMVP(Clone)");

                // Once it has ended (its rewards received): the MVPs' battles and the end reward of no wins.
                Relaunch(game, "--today_offset -4");
                // The tournament id t-001 is the same one that Register uses.
                GameServerClient.Send(game, "get_tournament_reward", new JObject { ["player_id"] = me, ["clan_id"] = mine, ["tournament_id"] = "t-001" });
                OpenTournament(game);
                game.Click("summaryTab");
                game.Click("mVPSubTab");
                game.WaitFor("SummaryMVP(Clone)/renderController/scrollRect/summary_mvp_row[1]/battlePlayed  text \"2\"");
                game.WaitFor("SummaryMVP(Clone)/renderController/scrollRect/SummaryMVPEndedRow(Clone)/battlePlayed  text \"2\"");
                // The rows stay past the pool's rent time, and the results' rows show again from their tab.
                game.Run(11f);
                // The screen is read once with UiConsole.Show instead of waiting, so a row gone
                // after the 11 seconds fails the check.
                Assert.Contains("SummaryMVP(Clone)/renderController/scrollRect/summary_mvp_row[1]/battlePlayed  text \"2\"", UiConsole.Show());
                game.Click("resultsSubTab");
                game.WaitFor("SummaryResult(Clone)/renderController/scrollRect/summary_result_row[3]/roundNumber  text \"3\"");
                game.Click("rewardsSubTab");
                game.WaitFor("SummaryRewardEndedRow(Clone)/totalWinText  text \"0\"");
                game.WaitFor("SummaryRewardEndedRow(Clone)/rewardDrawer/parent/TournamentRewardItem(Clone)[2]/amountText  text \"50\"");
            }
        }

        // Round 1 has one drawn battle, its two points to each clan.
        [Fact]
        public void T6RoundAndFinalResultsShowAndTheirRewardsAreReceivedOnce()
        {
            using (GameSession game = new GameSession())
            {
                string mine = StartInClan(game, "Blades");
                string rival = Rival(game);
                Register(game, CurrentPlayer.Profile.PlayerId, mine);
                Relaunch(game, "--today_offset -1");
                Battle(game, CurrentPlayer.Profile.PlayerId, 2, rival, 2);
                // Two days on, round 1 has ended, so opening the tournament shows its result and
                // then its round rewards.
                Relaunch(game, "--today_offset -2");
                OpenTournament(game);
                game.WaitFor("TournamentRoundEndedResult(Clone)/roundText  text \"Round 1/3\"");
                game.WaitFor("TournamentRoundEndedResult(Clone)/playerClanScore  text \"2\"");
                game.WaitFor("TournamentRoundEndedResult(Clone)/opponentClanScore  text \"2\"");
                game.Click("TournamentRoundEndedResult(Clone)/okButton");
                game.WaitFor("TournamentReceivedRewardDialog(Clone)/titleText  text \"Round rewards\"");
                game.Click("TournamentReceivedRewardDialog(Clone)/backButton");
                // After the reward dialog closes, the profile's soft currency must read exactly
                // 100.
                Assert.Equal(100, CurrentPlayer.Profile.SoftCurrency);

                // Relaunching on the same day must not show round 1's result again, and the server
                // log must hold null round and end rewards.
                Relaunch(game, null);
                OpenTournament(game);
                game.Run(1f);
                Assert.DoesNotContain("TournamentRoundEndedResult(Clone)", UiConsole.Show());
                Assert.Contains("\"round_reward\":null,\"end_reward\":null", game.ServerLog);

                // Four days on, the tournament has ended: the last round's result, its rewards,
                // the final result, the MVP and the tournament rewards follow in that order, each
                // closed by its button.
                Relaunch(game, "--today_offset -4");
                OpenTournament(game);
                game.WaitFor("TournamentRoundEndedResult(Clone)/roundText  text \"Round 3/3\"");
                game.Click("TournamentRoundEndedResult(Clone)/okButton");
                game.WaitFor("TournamentReceivedRewardDialog(Clone)/titleText  text \"Round rewards\"");
                game.Click("TournamentReceivedRewardDialog(Clone)/backButton");
                game.WaitFor("TournamentFinalResultDialog(Clone)/tournamentName  text \"First Tournament\"");
                // The MVP's avatar stands in its renderer's environment once its profile arrives.
                string log = GameSession.Logged(() =>
                {
                    game.Click("TournamentFinalResultDialog(Clone)/okayButton");
                    game.WaitFor("TournamentEndedMvpResult(Clone)/avatarRenderer/renderEnvironment/Avatar_");
                });
                Assert.DoesNotContain("Exception", log);
                // The MVP's draw count must be 1, matching the single drawn battle set up above.
                game.WaitFor("TournamentEndedMvpResult(Clone)/drawAmount  text \"1\"");
                game.Click("TournamentEndedMvpResult(Clone)/okButton");
                game.WaitFor("TournamentReceivedRewardDialog(Clone)/titleText  text \"Tournament rewards\"");
                game.Click("TournamentReceivedRewardDialog(Clone)/backButton");
            }
        }

        // The phase and round follow from the server's clock and the tournament's dates: registration window, start,
        // rounds of round_duration hours whose last tournament_processing_time minutes (1 here) are processing, end.
        [Fact]
        public void ThePhaseAndRoundFollowFromTheServerTime()
        {
            using (GameSession game = new GameSession())
            {
                StartAsGuest(game);
                // All dates are built relative to the client's server time, so each phase call
                // compares against that same clock.
                DateTime now = BackendService.Instance.ServerDateTime;
                // A registration window not yet open, one that is open, and one that closed before
                // the start give the three phases before the tournament.
                Assert.Equal(TournamentPhase.WaitingRegistration, Tournament(now.AddHours(1), now.AddHours(2), now.AddHours(3)).GetTournamentPhase());
                Assert.Equal(TournamentPhase.Registration, Tournament(now.AddHours(-1), now.AddHours(2), now.AddHours(3)).GetTournamentPhase());
                Assert.Equal(TournamentPhase.WaitingTournament, Tournament(now.AddHours(-2), now.AddHours(-1), now.AddHours(3)).GetTournamentPhase());

                TournamentDataLiveOps first = Tournament(now.AddHours(-3), now.AddHours(-2), now.AddHours(-1));
                Assert.Equal(TournamentPhase.RoundBattle, first.GetTournamentPhase());
                Assert.Equal(1, first.GetCurrentRound());
                // Started one hour ago, round 1 of 24 hours ends in 23 hours, less its last
                // processing minute, which leaves 22 h 59 min; the elapsed test time puts the
                // result between 1378 and 1379 minutes.
                Assert.InRange(first.GetPhaseTimeRemaining(TournamentPhase.RoundBattle).TotalMinutes, 22 * 60 + 58, 22 * 60 + 59);

                // The start is 24 hours minus 20 seconds ago, so round 1 ends in 20 seconds,
                // inside its last minute, and is therefore processing.
                TournamentDataLiveOps processing = Tournament(now.AddDays(-3), now.AddDays(-2), now.AddHours(-24).AddSeconds(20));
                Assert.Equal(TournamentPhase.RoundProcessing, processing.GetTournamentPhase());
                Assert.Equal(1, processing.GetCurrentRound());

                // Started 25 hours ago, the tournament is one hour into round 2.
                TournamentDataLiveOps second = Tournament(now.AddDays(-3), now.AddDays(-2), now.AddHours(-25));
                Assert.Equal(TournamentPhase.RoundBattle, second.GetTournamentPhase());
                Assert.Equal(2, second.GetCurrentRound());

                // Started 73 hours ago, it is past three rounds of 24 hours (72), so it has ended
                // and the round stays at the last one, 3.
                TournamentDataLiveOps ended = Tournament(now.AddDays(-5), now.AddDays(-4), now.AddHours(-73));
                Assert.Equal(TournamentPhase.TournamentEnd, ended.GetTournamentPhase());
                Assert.Equal(3, ended.GetCurrentRound());
            }
        }

        // Three rounds of 24 hours.
        private static TournamentDataLiveOps Tournament(DateTime registrationStart, DateTime registrationEnd, DateTime start)
        {
            // The JObject holds DateTime values, and ToString writes them as ISO text that the
            // deserializer reads back into the live-ops object.
            return JsonConvert.DeserializeObject<TournamentDataLiveOps>(new JObject
            {
                ["tournament_id"] = "t", ["registration_start_date"] = registrationStart, ["registration_end_date"] = registrationEnd,
                ["tournament_start_date"] = start, ["round_amount"] = 3, ["round_duration"] = 24.0
            }.ToString());
        }

        // A handler rewards its rule's score to its own player for the event its rule names, and nothing once cleaned up.
        [Fact]
        public void ScoringHandlersRewardTheRulesScoreForTheirEventOnly()
        {
            // No game session runs here: the handlers are called on fighters assembled by hand,
            // and the engine is reset before and after.
            Engine.Reset();
            PlayerController me = Fighter("me");
            PlayerController other = Fighter("other");
            // Each fighter points at the other through otherPlayerController, which is set by
            // reflection.
            Set(me, "otherPlayerController", other);
            Set(other, "otherPlayerController", me);
            int mine = 0;

            BaseScoringHandler parry = ScoringRuleType.FromString("successful_parry").CreateScoringHandler(Rule(4), me);
            // The handler adds its score only when the player it names is me; any other player
            // adds 1000, so a wrong target shows in the sum.
            parry.ScoreRewarded += (player, score) => mine += player == me ? score : 1000;
            // Only the parry success counts, giving 4 from the rule; the block success adds
            // nothing.
            Raise(me.PlayerBattleState.DefenseState, "DefenseSuccess", CardDefenseCategory.Parry);
            Raise(me.PlayerBattleState.DefenseState, "DefenseSuccess", CardDefenseCategory.Block);
            Assert.Equal(4, mine);

            BaseScoringHandler hit = ScoringRuleType.FromString("attack_hit").CreateScoringHandler(Rule(2), me);
            hit.ScoreRewarded += (player, score) => mine += player == me ? score : 1000;
            // With attack_hit scoring 2, the other fighter's unblocked hit adds 2 (total 6); a
            // blocked hit, or a hit on me, adds nothing.
            Raise(other.PlayerBattleState, "GotHit", Hit(BattleHitInfo.BlockResultType.NotBlocked));
            Raise(other.PlayerBattleState, "GotHit", Hit(BattleHitInfo.BlockResultType.Blocked));
            Raise(me.PlayerBattleState, "GotHit", Hit(BattleHitInfo.BlockResultType.NotBlocked));
            Assert.Equal(6, mine);

            // After CleanUp the same events must leave the total at 6.
            parry.CleanUp();
            hit.CleanUp();
            Raise(me.PlayerBattleState.DefenseState, "DefenseSuccess", CardDefenseCategory.Parry);
            Raise(other.PlayerBattleState, "GotHit", Hit(BattleHitInfo.BlockResultType.NotBlocked));
            Assert.Equal(6, mine);
            Engine.Reset();
        }

        private static TournamentRuleLiveops Rule(int score)
        {
            // Only score_given varies; the other fields are fixed short strings.
            return JsonConvert.DeserializeObject<TournamentRuleLiveops>("{\"liveops_id\":\"l\",\"rule_id\":\"r\",\"score_given\":" + score + ",\"param1\":\"\"}");
        }

        // A fighter with only its battle states (their defense state), as the battle's events reach the handlers.
        private static PlayerController Fighter(string name)
        {
            PlayerController player = new GameObject(name).AddComponent<PlayerController>();
            // GetUninitializedObject builds the state objects without running their constructors,
            // so only the fields set here by reflection hold values and everything else keeps its
            // default.
            PlayerBattleStateController states = (PlayerBattleStateController)RuntimeHelpers.GetUninitializedObject(typeof(PlayerBattleStateController));
            Set(states, "DefenseState", RuntimeHelpers.GetUninitializedObject(typeof(PlayerStateDefense)));
            Set(player, "PlayerBattleState", states);
            return player;
        }

        private static BattleHitInfo Hit(BattleHitInfo.BlockResultType blockResult)
        {
            // The hit is built without a constructor and only its block result is set.
            BattleHitInfo hit = (BattleHitInfo)RuntimeHelpers.GetUninitializedObject(typeof(BattleHitInfo));
            hit.SetBlockResult(blockResult);
            return hit;
        }

        /// <summary>
        /// Finds an instance field of any visibility by that name, or else the backing field an
        /// auto-property of that name keeps its value in. Private fields of base classes are not
        /// found, and a null result makes Set and Raise throw.
        /// </summary>
        private static FieldInfo Field(object target, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return target.GetType().GetField(name, all) ?? target.GetType().GetField("<" + name + ">k__BackingField", all);
        }

        private static void Set(object target, string name, object value)
        {
            Field(target, name).SetValue(target, value);
        }

        /// <summary>
        /// Reads an event's delegate field and invokes it with one argument; with no subscribers
        /// the field is null and nothing is raised.
        /// </summary>
        private static void Raise(object source, string name, object argument)
        {
            ((Delegate)Field(source, name).GetValue(source))?.DynamicInvoke(argument);
        }

        // A new player's clan Shields, registered for the tournament; the player.
        private static string Rival(GameSession game)
        {
            string rival = (string)GameServerClient.Send(game, "register_user", new JObject { ["region"] = "US" })["result"]["user"]["player_id"];
            Register(game, rival, GameServerClient.CreateClan(game, rival, "Shields"));
            return rival;
        }

        // A tournament battle of the running round between players of the two clans it pairs, as their clients send it; each
        // ends it with its result (0 lose, 1 win, 2 draw) and no rule points.
        private static void Battle(GameSession game, string one, int oneResult, string other, int otherResult)
        {
            // The two connections queue in turn, and the second waits for its
            // START_TOURNAMENT_MATCH event to learn the room both players then end.
            using (GameServerClient first = new GameServerClient(game.GamePort), second = new GameServerClient(game.GamePort))
            {
                first.Call("enqueue_tournament_match", new JObject { ["player_id"] = one });
                second.Call("enqueue_tournament_match", new JObject { ["player_id"] = other });
                string room = (string)second.Event("START_TOURNAMENT_MATCH")["room_id"];
                // Each client ends the match for its own player, the first client before the
                // second.
                foreach ((GameServerClient client, string id, int result) in new[] { (first, one, oneResult), (second, other, otherResult) })
                {
                    client.Call("end_tournament_match", new JObject { ["player_id"] = id, ["room_id"] = room, ["match_res"] = result.ToString(), ["points_earned"] = "0" });
                }
            }
        }

        // Registers the clan for the tournament; without a player, a new player's new clan of that name.
        private static string Register(GameSession game, string playerId, string clan)
        {
            // With no player given, clan is taken as a name and replaced by the id of the new clan
            // made under a new player.
            if (playerId == null)
            {
                playerId = (string)GameServerClient.Send(game, "register_user", new JObject { ["region"] = "US" })["result"]["user"]["player_id"];
                clan = GameServerClient.CreateClan(game, playerId, clan);
            }
            JObject reply = GameServerClient.Send(game, "register_tournament", new JObject { ["player_id"] = playerId, ["clan_id"] = clan, ["tournament_id"] = "t-001" });
            // A reply without a result fails the test and shows the whole reply.
            Assert.True(reply["result"] != null, reply.ToString());
            return clan;
        }

        private static void StartAsGuest(GameSession game)
        {
            game.Launch();
            game.WaitFor("TitleDialog(Clone)/loginGroup");
            game.Click("startGameButton");
            game.WaitFor("MainMenuDialog(Clone)/softCurrencyButton", 60f);
        }

        // A new guest who then founds a clan (a raw request, as the clan dialog would send it) and comes back in.
        private static string StartInClan(GameSession game, string clanName)
        {
            StartAsGuest(game);
            // The clan is created by raw request, and the client is relaunched so it loads the new
            // membership.
            string clan = GameServerClient.CreateClan(game, CurrentPlayer.Profile.PlayerId, clanName);
            Relaunch(game, null);
            return clan;
        }

        // The game again from the start; with options, on a restarted server.
        private static void Relaunch(GameSession game, string serverOptions)
        {
            Engine.Reset();
            Singleton.ClearAllSingleton();
            // A null value keeps the server as it is; any other value, even an empty one, restarts
            // it with those options, so "" drops an earlier offset.
            if (serverOptions != null)
            {
                game.StopServer();
                game.StartServer(serverOptions);
            }
            game.Launch();
            game.WaitFor("MainMenuDialog(Clone)/softCurrencyButton", 60f);
            game.Run(2f);
            // Until its first checkpoint is saved, the quest tutorial opens with its story once the menu is shown.
            if (!game.ServerLog.Contains("\"checkpoint_id\":\"start_tutorialText_mainmenu\""))
            {
                game.WaitFor("StorytellingDialog(Clone)/skipButton");
                game.Click("skipButton");
            }
        }

        private static void OpenTournament(GameSession game)
        {
            // The click must report clicked, so a missing button fails here rather than at the
            // wait.
            Assert.StartsWith("clicked", game.Click("tournamentButton"));
            game.WaitFor(Dialog + "/overviewTab  toggle on");
            game.Run(1f);
            // The special-rules notice appears only on some openings; its yes button closes it
            // when it is shown.
            if (UiConsole.Show().Contains("text \"Special rules\""))
            {
                game.Click("CommonModalDialog(Clone)/yesButton");
            }
        }
    }
}
