using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TaltaTix.Hope.Battle.Timer;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.BattleFlow.Battle;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Battle jobs from the start against the server stand-in: B6 a battle against the AI, B2 cancel matchmaking,
    // B1/B3/B4/B5 ranked PvP between two starts (the second one a child process fed typed commands), B7 a lost opponent.
    [Collection("Engine")]
    public class BattleTests
    {
        private const string Cards = "BattleDialog(Clone)/PlayerCardPanel/cardHolderPrefab(Clone)";
        private const string PlayerStamina = "BattleDialog(Clone)/playerPanel/staminaValue  text \"";
        private const string OpponentStamina = "BattleDialog(Clone)/opponentPanel/staminaValue  text \"";
        private const string PlayerName = "BattleDialog(Clone)/playerPanel/playerName  text \"";
        private const string OpponentName = "BattleDialog(Clone)/opponentPanel/playerName  text \"";

        // The server's new players start as veterans of every tutorial who own only the template's first given cards (and,
        // given perk values, whose sword and shield is the rare one with its attack and defence perks); as server options.
        private static string ServerData(string folder, int cards, JObject swordPerks = null, Action<JObject> changeGameData = null, Action<JObject> changeTemplate = null)
        {
            return GameSession.ServerData(folder, (gameData, template) =>
            {
                string[] kept = template["cards"].Select(card => (string)card["card_code"]).Take(cards).ToArray();
                template["cards"] = new JArray(template["cards"].Where(card => kept.Contains((string)card["card_code"])));
                template["card_presets"]["1"] = new JArray(template["card_presets"]["1"].Where(card => kept.Contains((string)card["card_code"])));
                GameSession.PastEveryTutorial(gameData, template);
                if (swordPerks != null)
                {
                    foreach (JObject sword in template.SelectTokens("$..[?(@.equipment_database_id == 'e7')]").Cast<JObject>())
                    {
                        sword["game_data_id"] = "wp-ss-02";
                        if (sword["perk_map"] != null)
                        {
                            sword["perk_map"] = swordPerks;
                        }
                    }
                }
                changeGameData?.Invoke(gameData);
                changeTemplate?.Invoke(template);
            });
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

        private static int Stamina(string screen, string panel = PlayerStamina)
        {
            return int.Parse(Text(screen, panel));
        }

        private static string Text(string screen, string label)
        {
            int start = screen.IndexOf(label, StringComparison.Ordinal);
            Assert.True(start >= 0, label + " not shown. Screen:\n" + screen);
            start += label.Length;
            return screen.Substring(start, screen.IndexOf('"', start) - start);
        }

        // Clicks one card of the hand that can be played now, if any.
        private static void PlayACard(GameSession game)
        {
            Match playable = Regex.Match(UiConsole.Show(), Regex.Escape(Cards) + @"\[(\d)\]  button\n");
            if (playable.Success)
            {
                game.Click(Cards + "[" + playable.Groups[1].Value + "]");
            }
        }

        // The hand's slot that holds the card, as the screen names it (among the active holders named alike); null if none does.
        private static string HandSlot(string cardId)
        {
            CardHolder holder = UnityEngine.Object.FindObjectOfType<BattleDialog>()?.PlayerCardPanel.GetCardHolders().FirstOrDefault(h => h.PlayerBattleCard?.GameDataID == cardId);
            if (holder == null)
            {
                return null;
            }
            UnityEngine.Transform panel = holder.transform.parent;
            List<UnityEngine.Transform> alike = Enumerable.Range(0, panel.childCount).Select(panel.GetChild).Where(t => t.gameObject.activeSelf && t.name == holder.name).ToList();
            return Cards + "[" + (alike.IndexOf(holder.transform) + 1) + "]";
        }

        // Two veterans with full decks at the main menu (given a weapon tab, each picks it), matched for ranked PvP until both
        // see the battle.
        private static void MatchBoth(GameSession game, SecondPlayer opponent, string tab = null)
        {
            opponent.Start();
            // A mistyped wait prints the command list, and the start goes on.
            opponent.Type("wait l");
            game.Launch();
            game.WaitFor("TitleDialog(Clone)/loginGroup");
            game.Click("startGameButton");
            game.WaitFor("MainMenuDialog(Clone)/battleButton");
            opponent.WaitFor(game, "TitleDialog(Clone)/loginGroup", 60f);
            opponent.Type("click startGameButton");
            opponent.WaitFor(game, "MainMenuDialog(Clone)/battleButton", 60f);
            if (tab != null)
            {
                // The menu's opening transition ends before its weapon tabs take the click; the client fills and saves the tab's preset.
                game.Run(1f);
                game.Click(tab);
                opponent.Type("wait 1");
                opponent.Type("click " + tab);
                game.WaitForServer("<- \\{\"action\":\"upload_preset\"", 30f, 2);
            }

            game.Click("battleButton");
            opponent.Type("click battleButton");
            game.WaitFor("BattleDialog(Clone)/timerPanel/timerText", 90f);
            opponent.WaitFor(game, "BattleDialog(Clone)/timerPanel/timerText", 60f);
        }

        [Fact]
        public void AVeteranWithTooFewCardsFightsTheAIRoundByRoundUntilTheResultIsSent()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hope-battle-" + Guid.NewGuid().ToString("N"));
            JObject perks = new JObject { ["perk-atk"] = "0.05", ["perk-def"] = "0.04" };
            // All the template's cards: a full long-sword deck and six sword-and-shield and six great-weapon cards. The sword
            // and shield's support card lasts 3 s (its duration is in milliseconds).
            string data = ServerData(folder, 21, perks, gameData => gameData["cards"].First(card => (string)card["id"] == "ss-04")["param_f_base"] = "3000");
            using (GameSession game = new GameSession(data))
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                game.WaitFor("MainMenuDialog(Clone)/battleButton");
                // The menu's opening transition ends before its weapon tabs take the click.
                game.Run(1f);
                // The sword-and-shield tab's preset, filled and saved by the client, is valid with fewer cards than a deck.
                game.Click("MainMenuDialog(Clone)/presetTypeTogglesPanel/ssPresetToggle");
                game.WaitForServer("<- \\{\"action\":\"upload_preset\"");
                game.Run(1f);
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
                // The hands' card template is a prefab of its own: only the dealt cards show.
                Assert.DoesNotMatch(@"/\w*[Pp]refab[/\s]", screen);
                game.Click(Cards + "[" + playable.Groups[1].Value + "]");
                Assert.True(Stamina(UiConsole.Show()) < staminaBefore);

                // The AI plays its cards too, its hits change the player's health, and the round ends with its result.
                // Rules of the round: the AI only plays cards its stamina pays for; against the AI the player's health
                // never drops below one; a hit deals its full damage unless blocked, and a block never adds damage.
                PlayerController player = MainGameplayManager.Instance.MyController;
                PlayerController ai = MainGameplayManager.Instance.EnemyController;
                int aiCards = 0;
                int playerHits = 0;
                bool aiOverspent = false;
                FP lowestHealth = player.BattleController.CurrentHP;
                List<BattleHitInfo> hits = new List<BattleHitInfo>();
                ai.CardUseStarting += card => aiOverspent |= card.BattleStaminaCost > ai.BattleController.CurrentStamina;
                ai.CardUseStarted += card => aiCards++;
                player.BattleController.HPChanged += transaction =>
                {
                    playerHits++;
                    lowestHealth = player.BattleController.CurrentHP < lowestHealth ? player.BattleController.CurrentHP : lowestHealth;
                };
                foreach (PlayerController side in new[] { player, ai })
                {
                    side.BattleController.TransactionModifyHP += transaction =>
                    {
                        if (transaction.HitInfo != null)
                        {
                            hits.Add(transaction.HitInfo);
                        }
                    };
                }
                // The sword's perks, triggered on start, raise the player's base attack and defence by their values.
                Assert.Equal("0.05".ToFP(), player.PerkController.EffectValues.BaseDamageIncrease);
                Assert.Equal("0.04".ToFP(), player.PerkController.EffectValues.BaseDefenseIncrease);
                Assert.Equal(FP.Zero, ai.PerkController.EffectValues.BaseDamageIncrease);

                // A status effect: the support card's own effect (its stats) raises the player's attack by its value while
                // it lasts, then expires.
                PlayerBattleCard sharpen = player.Deck.GetCardById("ss-04");
                StatusEffect support = player.StatusEffectController.ApplyEffect(sharpen, sharpen.ActionsConfig.PostActionEffects.Single());
                Assert.Equal("0.2".ToFP(), player.StatusEffectController.GetStatsAddition().ATK);
                game.Run(4f);
                Assert.False(support.IsActive);
                Assert.Equal(FP.Zero, player.StatusEffectController.GetStatsAddition().ATK);

                // The round's clock: the overtime's last HP loss is queued at an earlier update than the one that ends the
                // overtime, so that the loss is applied before the round is judged.
                BattleTimerStateMachine timer = new BattleTimerStateMachine();
                int updates = 0, lastLoss = 0, overtimeEnd = 0;
                timer.OvertimeReduceHPRatio += ratio => lastLoss = updates;
                timer.StateChanged += (from, to) => overtimeEnd = from == BattleTimerStateType.Overtime ? updates : overtimeEnd;
                for (; updates < 100; updates++)
                {
                    timer.Update(FP.One);
                }
                Assert.True(overtimeEnd > lastLoss);

                game.WaitFor("RoundResultDialog(Clone)/header", 120f);
                Assert.True(aiCards > 0);
                Assert.True(playerHits > 0);
                Assert.False(aiOverspent);
                Assert.True(lowestHealth >= FP.One);
                Assert.Contains(hits, hit => hit.Card.GameData.CardType == CardType.Attack && hit.FinalDamage > FP.Zero);
                Assert.All(hits, hit => Assert.True(hit.BlockResult == BattleHitInfo.BlockResultType.Blocked
                    ? hit.FinalDamage <= hit.UnblockedDamage : hit.FinalDamage == hit.UnblockedDamage));

                // The match ends: the result goes to the server, its dialog shows it and leads back to the menu; the match
                // is won (match_res 1) exactly when more rounds were won than lost.
                screen = game.WaitFor("BattleResultDialog(Clone)/resultNextButton", 300f);
                Assert.Contains("\"action\":\"end_tutorial_pvp_match\"", game.ServerLog);
                int won = int.Parse(Text(screen, "BattleResultDialog(Clone)/roundsWonValue  text \""));
                int lost = int.Parse(Text(screen, "BattleResultDialog(Clone)/roundsLostValue  text \""));
                Assert.Equal(won > lost ? "1" : "0", Regex.Match(game.ServerLog, "\"action\":\"end_tutorial_pvp_match\",\"params\":\\{.*?\"match_res\":\"(\\d)\"").Groups[1].Value);
                game.Click("resultNextButton");
                WaitUntil(game, screen => screen.Contains("MainMenuDialog(Clone)/battleButton") && !screen.Contains("BattleDialog"), 60f);

                // The great-weapon tab's battle against the AI deals the great weapon's cards (the tab clicked once the menu's
                // opening transition has ended).
                game.Run(1f);
                game.Click("MainMenuDialog(Clone)/presetTypeTogglesPanel/gwPresetToggle");
                game.Run(1f);
                game.Click("battleButton");
                game.WaitFor(Cards + "[1]", 60f);
                Assert.All(UnityEngine.Object.FindObjectOfType<BattleDialog>().PlayerCardPanel.GetCardHolders().Where(h => h.PlayerBattleCard != null),
                    h => Assert.StartsWith("gw-", h.PlayerBattleCard.GameDataID));
            }
        }

        [Fact]
        public void APlayerWithAFullDeckQueuesForRankedPvPAndCancels()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hope-battle-" + Guid.NewGuid().ToString("N"));
            using (GameSession game = new GameSession(ServerData(folder, 8)))
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                game.WaitFor("MainMenuDialog(Clone)/battleButton");
                game.Click("battleButton");
                game.WaitFor("MatchmakingDialog(Clone)/cancelMatchmakingButton");

                // Matchmaking can be cancelled once the server has queued the player.
                game.WaitForServer("<- \\{\"action\":\"enqueue_pvp_match\"");
                game.Run(1f);
                game.Click("cancelMatchmakingButton");
                WaitUntil(game, screen => !screen.Contains("MatchmakingDialog") && screen.Contains("MainMenuDialog(Clone)/battleButton"), 10f);
                Assert.Contains("\"action\":\"dequeue_pvp_match\"", game.ServerLog);
            }
        }
        [Fact]
        public void TwoPlayersWithFullDecksFightRankedPvPRoundByRoundUntilTheResultAndRewards()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hope-battle-" + Guid.NewGuid().ToString("N"));
            // All the template's cards and the sword and shield's last two: a full deck of each weapon, and a spare card; a
            // rating one win short of the second rank (100).
            string data = ServerData(folder, 15, changeTemplate: template =>
            {
                ((JArray)template["cards"]).Add(new[] { "ss-07", "ss-08" }.Select(code =>
                    new JObject { ["amount"] = 1, ["card_code"] = code, ["level"] = 1, ["player_id"] = "", ["is_new"] = 0 }));
                template["user"]["pvp_rating"] = 95;
            });
            using (GameSession game = new GameSession(data))
            using (SecondPlayer opponent = new SecondPlayer(Path.Combine(folder, "second")))
            {
                // B1: both pick the sword and shield on the menu, are matched into one room and see each other's name; each
                // one's battle is built from the preset picked alone (its weapon and deck, no spare card, helmet or weapon).
                MatchBoth(game, opponent, "MainMenuDialog(Clone)/presetTypeTogglesPanel/ssPresetToggle");
                Assert.Equal(2, Regex.Matches(game.ServerLog, "<- \\{\"action\":\"START_MATCH\"").Count);
                Assert.DoesNotMatch("ls-09|ar-helmet-02|wp-gw-01", game.ServerLog.Split('\n').First(line => line.Contains("<- {\"action\":\"START_MATCH\"")));
                foreach (PlayerBattleData side in new[] { MainGameplayManager.Instance.BattleDataManager.LocalBattleData, MainGameplayManager.Instance.BattleDataManager.RemoteBattleData })
                {
                    Assert.Equal("wp-ss-01", side.Equipments.GetEquipmentBySlot(EquipmentSlotType.Weapon).GameDataID);
                    Assert.Equal(Enumerable.Range(1, 8).Select(i => "ss-0" + i), side.Cards.Select(card => card.GameDataID).OrderBy(id => id));
                }
                string screen = UiConsole.Show();
                string other = opponent.Show(game);
                Assert.Equal(Text(screen, PlayerName), Text(other, OpponentName));
                Assert.Equal(Text(other, PlayerName), Text(screen, OpponentName));

                // B3: each one's cards reach the other's simulation, the hits change health, the rounds end.
                int opponentCards = 0;
                int playerHits = 0;
                bool roundResult = false;
                // In the first round the player keeps its guard (Block) in hand and raises it as the opponent starts an attack:
                // the hits it blocks are lowered.
                MainGameplayManager.Instance.EnemyController.CardUseStarted += card =>
                {
                    opponentCards++;
                    string block = roundResult ? null : HandSlot("ss-03");
                    if (card.GameData.CardType == CardType.Attack && block != null && UiConsole.Show().Contains(block + "  button\n"))
                    {
                        UiConsole.Click(block);
                    }
                };
                MainGameplayManager.Instance.MyController.BattleController.HPChanged += transaction => playerHits++;
                List<BattleHitInfo> blocked = new List<BattleHitInfo>();
                MainGameplayManager.Instance.MyController.BattleController.TransactionModifyHP += transaction =>
                {
                    if (transaction.HitInfo?.BlockResult == BattleHitInfo.BlockResultType.Blocked && transaction.HitInfo.FinalDamage < transaction.HitInfo.UnblockedDamage)
                    {
                        blocked.Add(transaction.HitInfo);
                    }
                };
                int lowestStaminaSeenByOpponent = int.MaxValue;
                DateTime end = DateTime.UtcNow.AddSeconds(400);
                for (int turn = 0; !screen.Contains("BattleResultDialog(Clone)/resultNextButton"); turn++)
                {
                    Assert.True(DateTime.UtcNow < end, "The match did not end. Screen:\n" + screen);
                    // In the first round the player plays its other cards only to bring the guard into its hand.
                    if (roundResult || HandSlot("ss-03") == null)
                    {
                        PlayACard(game);
                    }
                    // The opponent plays the first round only, so that the match has a winner (a round in which both
                    // fall is drawn, and one won, one lost and one drawn round make a drawn match, with no reward).
                    if (!roundResult)
                    {
                        opponent.Type($"click {Cards}[{turn % 4 + 1}]");
                    }
                    other = opponent.Show(game);
                    if (other.Contains(OpponentStamina))
                    {
                        lowestStaminaSeenByOpponent = Math.Min(lowestStaminaSeenByOpponent, Stamina(other, OpponentStamina));
                    }
                    screen = UiConsole.Show();
                    roundResult |= screen.Contains("RoundResultDialog(Clone)/header");
                }
                Assert.True(opponentCards > 0);
                Assert.True(playerHits > 0);
                Assert.True(lowestStaminaSeenByOpponent < 10);
                Assert.True(roundResult);
                Assert.NotEmpty(blocked);

                // B4, B5: both send the result and each round's replay; the winner gains rating and the rank's win reward,
                // which its menu shows (a new player has 1,000).
                opponent.WaitFor(game, "BattleResultDialog(Clone)/resultNextButton", 60f);
                Assert.Equal(2, Regex.Matches(game.ServerLog, "-> \\{\"action\":\"end_pvp_match\"").Count);
                Assert.True(Regex.Matches(game.ServerLog, "-> \\{\"action\":\"upload_replay\"").Count >= 4);
                Assert.Contains("\"rewards\":{\"soft_currency\":10,\"pvp_rating\":20", game.ServerLog);
                // The player's result counts the damage its blocks avoided.
                string sent = game.ServerLog.Split('\n').First(line => line.Contains("-> {\"action\":\"end_pvp_match\"") && line.Contains("\"player_id\":\"" + CurrentPlayer.Profile.PlayerId + "\""));
                Assert.True(int.Parse(Regex.Match(sent, @"damage_avoided\\"":(\d+)").Groups[1].Value) >= blocked.Sum(hit => (hit.UnblockedDamage - hit.FinalDamage).AsInt()), sent);
                game.Click("resultNextButton");
                opponent.Type("click resultNextButton");
                screen = WaitUntil(game, shown => shown.Contains("MainMenuDialog(Clone)/battleButton") && !shown.Contains("BattleDialog"), 60f);
                // The second player's menu may still be the one under its battle until that closes. The winner's rise to the
                // second rank shows in the rank-progress dialog, which leads to the menu, where the rank ladder moves to rank 2.
                string reward = "MainMenuDialog(Clone)/softCurrencyButton/buttonText  text \"1,010\"";
                string risen = "PVPRankIconItem(Clone)[2]/currentRankGlow";
                other = opponent.WaitFor(game, "MainMenuDialog(Clone)/softCurrencyButton", 60f);
                for (DateTime shown = DateTime.UtcNow.AddSeconds(30); !(screen.Contains(reward) && screen.Contains(risen)) && !(other.Contains(reward) && other.Contains(risen)); other = opponent.Show(game), screen = UiConsole.Show())
                {
                    Assert.True(DateTime.UtcNow < shown, "No menu shows the reward and the new rank. Screens:\n" + screen + other);
                }
                // The battle's sounds, camera, replay panel, hit effects and quest icons throw and assert nothing.
                Assert.DoesNotContain(game.Errors, error => Regex.IsMatch(error,
                    "^(Exception|Assert: (Missing settings|Asset not found|Empty sounds set|Trying to set volume|Stopping sound|Cannot find quest icon))"));
            }
        }

        [Fact]
        public void WhenTheOpponentStopsMidBattleThePlayerIsToldAndReturnsToTheMenu()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hope-battle-" + Guid.NewGuid().ToString("N"));
            using (GameSession game = new GameSession(ServerData(folder, 8)))
            using (SecondPlayer opponent = new SecondPlayer(Path.Combine(folder, "second")))
            {
                MatchBoth(game, opponent);
                opponent.Stop();

                // B7: the reconnect state ends the battle, the result goes to the server, the message leads to the menu.
                game.WaitFor("Your opponent was disconnected.", 30f);
                Assert.Contains("-> {\"action\":\"end_pvp_match\"", game.ServerLog);
                game.Click("CommonModalDialog(Clone)/yesButton");
                WaitUntil(game, shown => shown.Contains("MainMenuDialog(Clone)/battleButton") && !shown.Contains("BattleDialog"), 60f);
            }
        }
    }
}
