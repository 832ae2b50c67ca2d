/*
 * These xUnit tests drive a headless game session against a local server by clicking UI paths and
 * waiting for rendered text or for server log lines. A test that needs a particular player first
 * starts a guest. ChangePlayer then stops the server, edits that guest in players.json inside a
 * per-test temporary save folder, and relaunches both server and game. The tests share the
 * "Engine" collection, so xUnit runs them one after another while they share the Engine and
 * singleton state. Tests with a save folder delete it only after the session's using block has
 * ended.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TaltaTix.Backend;
using TaltaTix.Hope.AchievementsManagement;
using TaltaTix.Hope.CardManagement.Requests;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Utilities;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Jobs Q1..Q8 (quests, daily free loot box, achievements) from the start against the server stand-in.
    [Collection("Engine")]
    public class QuestTests
    {
        /// <summary>
        /// The row's name carries both its slot number and its quest id. So after a reroll or an
        /// edited quest_game_data_id, this path no longer matches and tests build a new one.
        /// </summary>
        private const string Slot2 = "QuestDialog(Clone)/questElementContainer/Slot: 02 | QuestDBID: q-win-3";

        // A new guest at the main menu, the quest tutorial's storytelling skipped (its quest button in the menu or highlighted).
        private static void NewPlayerAtMenu(GameSession game)
        {
            game.StartAsGuest();
            // Menu readiness is judged by the quest button, which the other helpers and tests also
            // wait for.
            game.WaitFor("/questButton  button");
        }

        // Stops the server, changes the saved player as the game would have over time, starts it and the game again.
        private static void ChangePlayer(GameSession game, string saves, Action<JObject> change)
        {
            // The server is stopped before the file is read and written. It is then restarted with
            // the same save_dir, so it starts from the edited file.
            game.StopServer();
            string file = Path.Combine(saves, "players.json");
            JObject save = JObject.Parse(File.ReadAllText(file));
            // Single() throws unless the save holds exactly one player, the guest just created.
            // The JObject handed to change is part of save, so its edits are what gets written
            // back.
            change((JObject)((JObject)save["players"]).Properties().Single().Value);
            File.WriteAllText(file, save.ToString());
            game.StartServer("--save_dir " + saves);
            // Engine and singleton state are cleared before Launch so the relaunched game starts
            // from the server's data rather than from the previous run's objects.
            Engine.Reset();
            Singleton.ClearAllSingleton();
            game.Launch();
            game.WaitFor("/questButton  button");
        }

        // Runs the game until the server has answered the action (its reply line carries server_time).
        private static void WaitForReply(GameSession game, string action)
        {
            // For example, "reroll_quest" waits for "action":"reroll_quest","server_time", which
            // matches the reply and not the request that names the same action.
            game.WaitForServer("\"action\":\"" + action + "\",\"server_time\"");
        }

        private static JObject Quest(JObject player, string id)
        {
            // First throws if no quest has this id. The returned object is live, so assigning its
            // fields edits the save.
            return (JObject)player["quests"].First(q => (string)q["quest_game_data_id"] == id);
        }

        // The quest searches for 90 minutes more: two started hours at 10 hard currency each.
        private static void Searching(JObject quest)
        {
            // Both stamps are written as UTC with a trailing Z, and the end is 90 minutes after
            // the start. The finish-now cost the tests then expect on the button is "20".
            quest["start_timestamp"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
            quest["end_timestamp"] = DateTime.UtcNow.AddMinutes(90).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
        }

        private static string Saves()
        {
            // The "N" format gives 32 hex digits without hyphens, so every test gets a fresh,
            // unshared save folder.
            return Path.Combine(Path.GetTempPath(), "hope-quests-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void TheQuestDialogListsTheQuestsWithProgressAndMarksThemSeen()
        {
            using (GameSession game = new GameSession())
            {
                NewPlayerAtMenu(game);
                game.Click("questButton");
                game.WaitFor(Slot2 + "/mainContainerController/descriptionText  text \"Reach 3 to finish.\"");
                // WaitFor returns the screen text it matched, which the next assertion searches.
                string screen = game.WaitFor(Slot2 + "/progressBarController/progressText  text \"0/3\"");
                // The row template is a prefab of its own: only the quests' rows show.
                Assert.DoesNotContain("/questElementPrefab/", screen);
                // Opening the dialog must make the game tell the server that the quests were seen.
                game.WaitForServer("\"action\":\"mark_quest_seen\"");
            }
        }

        [Fact]
        public void ACompletedQuestIsClaimedForXpWithALevelUp()
        {
            string saves = Saves();
            using (GameSession game = new GameSession("--save_dir " + saves))
            {
                NewPlayerAtMenu(game);
                ChangePlayer(game, saves, player =>
                {
                    // Progress 3 equals the quest's goal of 3, so the row offers Claim. With xp at
                    // 50, the claimed reward lifts the player to level 2.
                    Quest(player, "q-win-3")["quest_type_progress"] = 3;
                    player["user"]["xp"] = 50;
                });
                game.Click("questButton");
                game.WaitFor(Slot2 + "/mainButton/buttonText  text \"Claim\"");
                // The game runs on before the click; the same pause comes before each quest row
                // click in these tests.
                game.Run(3f);
                game.Click(Slot2 + "/mainButton");
                game.WaitFor("QuestClaimXPRewardDialog(Clone)/level  text \"2\"");
                game.WaitForServer("\"action\":\"claim_quest\"");
            }
            // The folder is deleted after the using block, once the session has finished with it.
            Directory.Delete(saves, true);
        }
    
        [Fact]
        public void TheDailyFreeLootBoxIsClaimedOnceAndCoolsDownAcrossRestarts()
        {
            using (GameSession game = new GameSession())
            {
                NewPlayerAtMenu(game);
                game.WaitFor("dailyRewardsButton/activeIcon");
                game.Click("dailyRewardsButton");
                WaitForReply(game, "get_free_loot_box");
                // Only the log from the last get_free_loot_box onward is searched, so an error
                // logged earlier cannot fail this check. WaitForReply has already ensured the text
                // exists, so LastIndexOf does not return -1 here.
                Assert.DoesNotContain("\"error\"", game.ServerLog.Substring(game.ServerLog.LastIndexOf("get_free_loot_box")));
                game.WaitFor("dailyRewardsButton  button (not interactable)");

                // The game is relaunched without restarting the server. The inactive icon then
                // shows that the cooldown comes back from the server rather than from the game's
                // memory.
                Engine.Reset();
                Singleton.ClearAllSingleton();
                game.Launch();
                game.WaitFor("MainMenuDialog(Clone)/dailyRewardsButton/inactiveIcon");
            }
        }
    
        [Fact]
        public void AQuestIsRerolledOnceThenTheCooldownMessageShows()
        {
            // A player past the quest tutorials: while they run on the quest screen its buttons are disabled.
            using (GameSession game = new GameSession("--skip_tutorials combat_tutorial,tutorial_quest_1,tutorial_quest_2"))
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                game.WaitFor("/questButton  button");
                game.Click("questButton");
                game.WaitFor(Slot2 + "/rerollButton");
                game.Run(3f);
                game.Click(Slot2 + "/rerollButton");
                game.WaitFor("CommonModalDialog(Clone)/messageText  text \"Swap this quest for a new one?\"");
                game.Click("yesButton");
                WaitForReply(game, "reroll_quest");
                game.Run(3f);
                // The screen is read once and reused for both checks below.
                string screen = UiConsole.Show();
                Assert.DoesNotContain("QuestDBID: q-win-3", screen);
                // [^/\n]+ stops at the first slash, so the match runs from the slot's name, with
                // whatever quest id replaced q-win-3, to its reroll button. With no match Value is
                // empty, which NotEmpty rejects.
                string slot = Regex.Match(screen, @"Slot: 02 \| QuestDBID: [^/\n]+/rerollButton").Value;
                Assert.NotEmpty(slot);
                game.Click(slot);
                // A second reroll straight after the first is refused with the cooldown message
                // instead of the confirmation.
                game.WaitFor("CommonModalDialog(Clone)/messageText  text \"You can't change a quest yet. Try again later.\"");
            }
        }
    
        [Fact]
        public void ASearchingQuestIsFinishedNowForHardCurrency()
        {
            string saves = Saves();
            using (GameSession game = new GameSession("--save_dir " + saves))
            {
                NewPlayerAtMenu(game);
                ChangePlayer(game, saves, player => Searching(Quest(player, "q-win-3")));
                game.Click("questButton");
                game.WaitFor(Slot2 + "/mainButton/buttonText  text \"20\"");
                game.Run(3f);
                game.Click(Slot2 + "/mainButton");
                // No fast forwards have been used yet today, so the count reads 0 of 3.
                game.WaitFor("CommonModalDialog(Clone)/messageText  text \"Fast forwards used today: <color=#78becd>0/3</color>");
                game.Click("yesButton");
                WaitForReply(game, "fast_forward_quest");
                game.WaitFor(Slot2 + "/mainButton/buttonText  text \"Proceed\"");
                // The guest starts with 100 hard currency (see the 100 + 5 = 105 in the
                // achievements test), so paying 20 leaves 80.
                game.WaitFor("MainMenuDialog(Clone)/hardCurrencyButton/buttonText  text \"80\"");
            }
            Directory.Delete(saves, true);
        }

        [Fact]
        public void FinishingASearchNeedsTheCurrencyAndADailyUseLeft()
        {
            string saves = Saves();
            using (GameSession game = new GameSession("--save_dir " + saves))
            {
                NewPlayerAtMenu(game);
                ChangePlayer(game, saves, player =>
                {
                    Searching(Quest(player, "q-win-3"));
                    // 10 is below the cost of 20 shown on the button, so the game refuses locally.
                    // The check below searches the whole log for any fast_forward_quest request.
                    player["user"]["hard_currency"] = 10;
                });
                game.Click("questButton");
                game.WaitFor(Slot2 + "/mainButton/buttonText  text \"20\"");
                game.Run(3f);
                game.Click(Slot2 + "/mainButton");
                game.Click("yesButton");
                game.WaitFor("CommonModalDialog(Clone)/titleText  text \"Not enough Gems\"");
                Assert.DoesNotContain("\"action\":\"fast_forward_quest\"", game.ServerLog);

                ChangePlayer(game, saves, player =>
                {
                    // Hard currency stays at 10 from the first edit. Three uses stamped as of now
                    // make the button read "Maxed", and the used-up message shows instead of the
                    // currency one.
                    player["user"]["fast_forward_limit"] = 3;
                    player["_server"] = new JObject { ["fast_forward_ts"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") };
                });
                game.Click("questButton");
                game.WaitFor(Slot2 + "/mainButton/buttonText  text \"Maxed\"");
                game.Run(3f);
                game.Click(Slot2 + "/mainButton");
                game.WaitFor("CommonModalDialog(Clone)/messageText  text \"You have used all of today's fast forwards. Try again tomorrow.\"");
            }
            Directory.Delete(saves, true);
        }
    
        [Fact]
        public void TheAchievementsListTheirProgressAndACompletedOneShowsItsReward()
        {
            using (GameSession game = new GameSession())
            {
                NewPlayerAtMenu(game);
                game.Click("achievementButton");
                game.WaitFor("achievement_item[2]/achievementProgress  text \"0/1\"");

                // The clan creation dialog's call: the server pushes ACHIEVEMENT_PROGRESSION and the open list follows.
                Singleton<ClanSystem>.Instance.CreateClan("Ravens", "We fight", ClanBadgeData.GetDefaultBadgeData(), "TH", 0, ClanType.Open, null);
                // Creating a clan completes the clan achievement, which is found in the first row.
                game.WaitFor("achievement_item[1]/achievementProgress  text \"1/1\"");
                game.Click("achievement_item[1]/claimButton");
                game.WaitFor("AchievementRewardDialog(Clone)/hardCurrency  text \"5\"");
                // The guest's 100 plus the reward of 5 gives 105.
                game.WaitFor("AchievementsDialog(Clone)/topBar/hardCurrencyButton/buttonText  text \"105\"");
                game.WaitFor("achievement_item[2]/achievementName  text \"Ach Clan 2\"");

                // A second claim of it is refused by the server.
                bool? claimed = null;
                // The same achievement is claimed again through the manager. The callback records
                // whether the server accepted it.
                MonoSingleton<AchievementsManager>.Instance.ClaimAchievement(CurrentPlayer.Data.GetPlayerAchievementById("ach-clan"), (success, achievement) => claimed = success);
                // The \d+ in the pattern stands for the reply's server_time digits, which come
                // before the error field.
                game.WaitForServer("\"action\":\"claim_achievement\",\"server_time\":\\d+,\"error\"");
                // This polls at most 100 times at 0.1 each. If the callback never fires, claimed
                // stays null and Assert.False fails on it too.
                for (int i = 0; claimed == null && i < 100; i++)
                {
                    game.Run(0.1f);
                }
                Assert.False(claimed);

                // The rows stay past the pool's rent time, and show again when the list is opened again.
                game.Click("AchievementRewardDialog(Clone)/closeButton");
                // The list is left open long enough to test that the rows do not vanish.
                game.Run(6f);
                Assert.Contains("achievement_item[4]/achievementProgress  text \"0/10\"", UiConsole.Show());
                game.Click("AchievementsDialog(Clone)/topBar/backButton");
                game.WaitGone("AchievementsDialog(Clone)");
                game.Click("achievementButton");
                game.WaitFor("achievement_item[4]/achievementProgress  text \"0/10\"");
            }
        }
    
        [Fact]
        public void ProceedTakesTheQuestToItsPlace()
        {
            string saves = Saves();
            using (GameSession game = new GameSession("--save_dir " + saves))
            {
                NewPlayerAtMenu(game);
                // Renaming the quest to q-upgrade gives the row a Proceed button, and Proceed must
                // open the inventory.
                ChangePlayer(game, saves, player => Quest(player, "q-win-3")["quest_game_data_id"] = "q-upgrade");
                game.Click("questButton");
                string slot = "QuestDialog(Clone)/questElementContainer/Slot: 02 | QuestDBID: q-upgrade";
                game.WaitFor(slot + "/mainButton/buttonText  text \"Proceed\"");
                game.Run(3f);
                game.Click(slot + "/mainButton");
                game.WaitFor("DialogManager/dialogContainer/InventoryDialog(Clone)");
            }
            Directory.Delete(saves, true);
        }
    
        [Fact]
        public void TheProgressionEventsUpdateTheQuests()
        {
            string saves = Saves();
            string card = null;
            using (GameSession game = new GameSession("--save_dir " + saves))
            {
                NewPlayerAtMenu(game);
                ChangePlayer(game, saves, player =>
                {
                    Quest(player, "q-win-3")["quest_game_data_id"] = "q-upgrade";
                    // ChangePlayer runs this lambda before it returns, so card already holds the
                    // first card's code when the request below is built. The first card gets 50
                    // copies.
                    player["cards"][0]["amount"] = 50;
                    card = (string)player["cards"][0]["card_code"];
                });
                game.Click("questButton");
                string slot = "QuestDialog(Clone)/questElementContainer/Slot: 02 | QuestDBID: q-upgrade";
                game.WaitFor(slot + "/progressBarController/progressText  text \"0/1\"");
                game.Run(3f);

                // The inventory's upgrade sends this request; the server pushes QUEST_PROGRESSION and COMPLETED_QUEST.
                MonoSingleton<BackendService>.Instance.SendRequest(new UpgradeCard(new UpgradeCard.Params { PlayerID = "p1", CardID = card }, null));
                game.WaitForServer("COMPLETED_QUEST");
                // The dialog is left and reopened so the row is rebuilt from the updated progress.
                game.Click("QuestDialog(Clone)/prefabPlaceholder/TopBar(Clone)/backButton");
                game.Run(2f);
                game.Click("questButton");
                // 1 of 1 matches the quest's goal, so the row now offers Claim.
                game.WaitFor(slot + "/progressBarController/progressText  text \"1/1\"");
                game.WaitFor(slot + "/mainButton/buttonText  text \"Claim\"");
            }
            Directory.Delete(saves, true);
        }
    }
}
