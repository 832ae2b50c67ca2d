using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TaltaTix.Hope.CinematicManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Sound.Enum;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // Jobs M1 and M2: the main-menu hub (badges, each hub dialog and the way back) and switching the active preset,
    // from the start against the server stand-in.
    [Collection("Engine")]
    public class MenuTests
    {
        /// <summary>
        /// The root path of the menu dialog as the screen names it; the tests append child paths to
        /// it.
        /// </summary>
        private const string Menu = "MainMenuDialog(Clone)";
        /// <summary>
        /// The prefix of the dialogs that open under the dialog manager.
        /// </summary>
        private const string Container = "DialogManager/dialogContainer/";
        private const string Inventory = "InventoryDialog(Clone)";

        [Fact]
        public void TheHubShowsThePlayerAndBadgesAndEachButtonOpensItsDialogWithAWayBack()
        {
            using (GameSession game = new GameSession())
            {
                game.StartAsGuest();
                // WaitFor returns the whole screen once the name shows, so the asserts below all
                // read that one snapshot.
                string screen = game.WaitFor(Menu + "/playerProfilePanel/playerName  text \"Newcomer");
                Assert.Contains(Menu + "/playerProfilePanel/currentLevel  text \"1\"", screen);
                Assert.Contains(Menu + "/hardCurrencyButton/buttonText  text \"100\"", screen);
                // A new guest's loot box badge shows a count of 1.
                Assert.Contains(Menu + "/lootBoxButton/lootBoxUINotification/icon/numText  text \"1\"", screen);
                Assert.Contains("/questButton/questUINotification/icon", screen); // the quest tutorial highlights the quest button
                Assert.DoesNotContain(Menu + "/shopButton/shopUINotification/", screen); // a hidden badge shows no count either

                // Each hub button paired with the dialog it opens; the settings dialog closes
                // through homeButton, all the others through backButton.
                foreach ((string button, string dialog) in new[]
                {
                    ("newsButton", "NewsDialog"), ("settingsButton", "NewSettingDialog"),
                    ("achievementButton", "AchievementsDialog"), ("matchHistoryButton", "MatchHistoryDialog"),
                    ("socialButton", "SocialNotConnectedDialog"), ("clanButton", "ClansSearchDialog"), ("shopButton", "ShopDialog"),
                    ("inventoryButton", "InventoryDialog"),
                })
                {
                    game.Click(button);
                    // The trailing line break matches only the dialog's own line, not a child path
                    // that begins with the same text.
                    game.WaitFor(Container + dialog + "(Clone)\n");
                    game.Run(1f);
                    game.Click(button == "settingsButton" ? "homeButton" : "backButton");
                    game.WaitGone(Container + dialog + "(Clone)\n");
                    // Each pass ends with the menu shown again before the next button is clicked.
                    game.WaitFor(Container + Menu + "\n");
                }
            }
        }

        [Fact]
        public void ASwitchedWeaponTypeIsUploadedAndTheNextStartShowsIt()
        {
            using (GameSession game = new GameSession())
            {
                game.StartAsGuest();

                // The inventory switches the preset within the weapon type (the second long-sword preset, filled from the first),
                // and uploads it on the way back.
                game.Click(Menu + "/inventoryButton");
                // The inventory opens with lsPresetToggle on.
                game.WaitFor(Inventory + "/presetTypeTogglesPanel/lsPresetToggle  toggle on");
                game.Click(Inventory + "/panelEquipmentPresets/preset2Toggle");
                game.WaitFor(Inventory + "/panelEquipmentPresets/preset2Toggle  toggle on");
                game.Click(Inventory + "/backButton");
                // The pattern matches an upload_preset line in the server log whose params, within
                // one brace level, include preset_id 2.
                game.WaitForServer("\"action\":\"upload_preset\",\"params\":{[^}]*\"preset_id\":\"2\"");
                // Once the upload is sent, the client's active preset id is 2.
                Assert.Equal(2, CurrentPlayer.PresetManager.ActivePresetID);
                game.WaitGone(Inventory);

                // Back on the menu lsPresetToggle is on; clicking ssPresetToggle turns it off and
                // uploads preset 4.
                game.WaitFor("lsPresetToggle  toggle on");
                game.Click("ssPresetToggle");
                game.WaitFor("ssPresetToggle  toggle on");
                Assert.Contains("lsPresetToggle  toggle off", UiConsole.Show());
                game.WaitForServer("\"action\":\"upload_preset\",\"params\":{[^}]*\"preset_id\":\"4\"");

                game.Click(Menu + "/profileButton");
                // The test waits for mark_active_preset with preset 4, so the server holds it
                // before the restart.
                game.WaitForServer("\"action\":\"mark_active_preset\",\"params\":{[^}]*\"preset_id\":\"4\"");

                // The restart keeps the server and the device folder, so the toggles then show
                // what was saved.
                Engine.Reset();
                Singleton.ClearAllSingleton();
                game.Launch();
                game.WaitFor("ssPresetToggle  toggle on");
                Assert.Contains("lsPresetToggle  toggle off", UiConsole.Show());
            }
        }

        [Fact]
        public void SettingsShowTheVersionKeepVolumesOpenLinksAndRestartAtTheConfirmedQuality()
        {
            using (GameSession game = new GameSession())
            {
                game.StartAsGuest();
                game.Click(Menu + "/settingsButton");
                // The version text and the player id line come from the same screen; the id is p
                // followed by digits.
                string screen = game.WaitFor("debugInfoBottomPanel/versionText  text \"Version 1.0.0");
                Assert.Matches("debugInfoBottomPanel/playerIDText  text \"ID p[0-9]+\"", screen);
                game.Run(1f);

                // Type sets the slider's value directly, and the sound manager's effect volume
                // follows it to three decimal places.
                UiConsole.Type("soundEffectsSlider", "0.3");
                Assert.Equal(0.3f, Singleton<SoundManager>.Instance.GetVolume(SoundGroupID.Effect), 3);
                game.Click("homeButton");
                game.WaitGone("NewSettingDialog(Clone)");
                game.Click(Menu + "/settingsButton");
                game.WaitFor("NewSettingDialog(Clone)/helpButton");
                game.Run(1f);

                // The expected links come from the game config the client downloaded, so they
                // match whatever URLs the server data holds.
                GameConfig config = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig;
                // The three clicks run inside Logged, and the log then holds one
                // Application.OpenURL line for each URL.
                string log = GameSession.Logged(() =>
                {
                    game.Click("helpButton");
                    game.Click("termOfUseButton");
                    game.Click("rateUsButton");
                });
                Assert.Contains("Application.OpenURL: " + config.HelpURL + "\n", log);
                Assert.Contains("Application.OpenURL: " + config.TermsURL + "\n", log);
                Assert.Contains("Application.OpenURL: " + config.StoreAndroid + "\n", log);

                // Choosing medium quality and leaving the dialog asks for confirmation; yes goes
                // through the title screen and back to the menu.
                game.Click("mediumQualityToggle");
                game.Click("backButton");
                game.WaitFor("CommonModalDialog(Clone)/yesButton");
                game.Run(1f);
                game.Click("yesButton");
                game.WaitFor("TitleDialog(Clone)");
                game.WaitGone("TitleDialog(Clone)");
                game.WaitFor(Container + Menu + "\n");
                Assert.Equal(GraphicSettings.Medium, QualitySettingsManager.Instance.Settings);

                // After another restart, the quality toggle and the effects slider still show the
                // values chosen before.
                Engine.Reset();
                Singleton.ClearAllSingleton();
                game.Launch();
                game.WaitFor(Container + Menu + "\n");
                game.Run(1f);
                game.Click(Menu + "/settingsButton");
                screen = game.WaitFor("mediumQualityToggle  toggle on");
                // The trailing space ends the slider's value, so a longer number that starts with
                // 0.3 does not match.
                Assert.Contains("soundEffectsSlider  slider 0.3 ", screen);
            }
        }

        [Fact]
        public void AChosenLanguageIsDownloadedAndTheTextsOnScreenChange()
        {
            using (GameSession game = new GameSession())
            {
                game.StartAsGuest();
                game.Click(Menu + "/settingsButton");
                // The language button shows English before any change.
                game.WaitFor("changeLanguageButton/buttonText  text \"English\"");
                game.Run(1f);
                game.Click("changeLanguageButton");
                // The second item in the language list is Thai.
                game.WaitFor("languageItemPrefab(Clone)[2]/langaugeText  text \"Thai\"");
                game.Run(1f);
                game.Click("languageItemPrefab(Clone)[2]");
                game.Click("selectButton");
                // After the selection, the button shows the language's own name and the title is
                // in Thai.
                string screen = game.WaitFor("changeLanguageButton/buttonText  text \"ไทย\"");
                Assert.Contains("NewSettingDialog(Clone)/prefabPlaceHolder/TopBar(Clone)/titleText  text \"การตั้งค่า\"", screen);
                // A text the Thai table lacks is the English one.
                Assert.Contains("NewSettingDialog(Clone)/loginWithFacebookButton/buttonText  text \"Log in with Facebook\"", screen);
                // The request line carries cached_version 0, client_version 1.0.0 and
                // language_code th, with the keys in that order.
                Assert.Contains("\"action\":\"get_localization\",\"params\":{\"apiVersion\":\"1\",\"cached_version\":\"0\",\"client_version\":\"1.0.0\",\"language_code\":\"th\"", game.ServerLog);
                // The language dialog closes with no further click.
                game.WaitGone("LanguageChangeDialog(Clone)");
            }
        }

        [Fact]
        public void APopupNewsOpensOnTheMenuOnceADayAndTheNewsPageThroughTheirBannersAndANewsActionGoesToItsLocation()
        {
            // The server's game data marks the second news as a popup; its new players are past every tutorial.
            string folder = Path.Combine(Path.GetTempPath(), "hope-menu-" + Guid.NewGuid().ToString("N"));
            string data = GameSession.ServerData(folder, (gameData, template) =>
            {
                // Index 1 is the second news entry, the one whose header shows n-002 below.
                gameData["news"][1]["is_popup"] = 1;
                GameSession.PastEveryTutorial(gameData, template);
            });
            using (GameSession game = new GameSession(data))
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                // The popup opens right after the start button, since these players see no story,
                // and it shows n-002 with no banners or paging dots.
                Assert.DoesNotMatch("/(bannerPrefab|pagingDotPrefab)[/\\s]", game.WaitFor(Container + "NewsPopup(Clone)/headerText  text \"News n-002\""));
                game.Run(1f);
                game.Click("NewsPopup(Clone)/closeButton");
                game.WaitGone("NewsPopup(Clone)");

                game.Click(Menu + "/newsButton");
                game.WaitFor("NewsDialog(Clone)/header  text \"News n-001\"");
                game.Run(1f);
                // The second tab switches the page to n-002, with its action text and its
                // highlight.
                game.Click("tabItemPrefab(Clone)[2]");
                string screen = game.WaitFor("NewsDialog(Clone)/header  text \"News n-002\"");
                Assert.Contains("NewsDialog(Clone)/newsButtonText  text \"Go to the shop\"", screen);
                Assert.Contains("tabItemPrefab(Clone)[2]/highlight", screen);
                Assert.DoesNotContain("tabItemPrefab(Clone)[1]/highlight", screen);
                // The tab and banner templates are prefabs of their own: only the news' tabs and banners show.
                Assert.DoesNotMatch("/(tabItemPrefab|newsBannerPrefab)[/\\s]", screen);
                game.WaitForServer("GET /files/news_n-002.png");

                // n-002's action opens the shop.
                game.Click("NewsDialog(Clone)/newsButton");
                game.WaitFor(Container + "ShopDialog(Clone)\n");

                // The next start on the same day shows no popup.
                Engine.Reset();
                Singleton.ClearAllSingleton();
                game.Launch();
                game.WaitFor(Container + Menu + "\n");
                // Two seconds of loop give a popup time to open before the screen is checked.
                game.Run(2f);
                Assert.DoesNotContain("NewsPopup", UiConsole.Show());
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WithNoActiveNewsTheNewsPageOpensEmptyAndItsActionDoesNothing()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hope-menu-" + Guid.NewGuid().ToString("N"));
            string data = GameSession.ServerData(folder, (gameData, template) =>
            {
                foreach (JToken news in gameData["news"])
                {
                    // Every news entry is made inactive, so the client has no news to show.
                    news["is_active"] = 0;
                }
                GameSession.PastEveryTutorial(gameData, template);
            });
            using (GameSession game = new GameSession(data))
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                game.WaitFor(Container + Menu + "\n");
                game.Click(Menu + "/newsButton");
                game.WaitFor("NewsDialog(Clone)/topBarPlaceholder/TopBar(Clone)/backButton");
                game.Run(1f);
                // The click on the action button must not report failed, even though there is no
                // news for it to act on.
                Assert.DoesNotContain("failed", game.Click("NewsDialog(Clone)/newsButton"));
                game.Click("NewsDialog(Clone)/topBarPlaceholder/TopBar(Clone)/backButton");
                game.WaitGone(Container + "NewsDialog(Clone)\n");
                game.WaitFor(Container + Menu + "\n");
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheStoryPagesThroughItsPanelsAndTheCreditsCutsceneCanBeSkipped()
        {
            using (GameSession game = new GameSession())
            {
                game.Launch();
                game.WaitFor("TitleDialog(Clone)/loginGroup");
                game.Click("startGameButton");
                // Only the combat tutorial is skipped by default, so a new player sees the story's
                // first panel after the start button.
                game.WaitFor("panelLeft/description  text \"Welcome to the arena, fighter.\"");
                game.Run(1f);
                game.Click("nextButton");
                game.WaitFor("panelLeft/description  text \"Quests bring you rewards.\"");
                game.Click("nextButton");
                // The third panel is on the right, with the speaker's name, and no left panel
                // shows.
                string screen = game.WaitFor("panelRight/description  text \"Come to me for cards.\"");
                Assert.Contains("panelRight/npcInfoName  text \"Weapon Master\"", screen);
                Assert.DoesNotContain("panelLeft", screen);
                // The last next closes the story.
                game.Click("nextButton");
                game.WaitGone("StorytellingDialog(Clone)");

                game.Click(Menu + "/settingsButton");
                game.WaitFor("NewSettingDialog(Clone)/buttonCredits");
                game.Run(1f);
                game.Click("buttonCredits");
                game.WaitFor("CutScenesPlayerDialog(Clone)/skipButton");
                // The cut scene's audio takes its sound type's mixer group and volume.
                Assert.DoesNotContain(game.Errors, error => error.Contains("CutScenesPlayerDialog"));
                game.Run(1f);
                game.Click("CutScenesPlayerDialog(Clone)/skipButton");
                game.WaitGone("CutScenesPlayerDialog(Clone)");
                game.Run(2f);
                AudioClip theme = Resources.Load<SoundReference>(SoundIDs.MainTheme.Path).Clip;
                // After the credits are skipped, some AudioSource plays the main theme's clip in a
                // loop.
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.loop && source.clip == theme);
            }
        }

        [Fact]
        public void AnEmptyRedeemCodeShowsItsFailureMessageAndContactUsOnlyLogs()
        {
            using (GameSession game = new GameSession())
            {
                game.StartAsGuest();
                game.Click(Menu + "/settingsButton");
                game.WaitFor("contactUsButton/buttonText  text \"Contact us\"");
                game.Run(1f);
                string log = GameSession.Logged(() => game.Click("contactUsButton"));
                Assert.Contains("ContactUS button clicked\n", log);

                game.Click("redeemCodeButton");
                game.WaitFor("RedeemCodeDialog(Clone)/headerText  text \"Redeem code\"");
                game.Run(1f);
                game.Click("redeemButton");
                string screen = game.WaitFor("RedeemCodeResponseDialog(Clone)/redeemFailureDescriptionText  text \"Please enter a code.\"");
                Assert.DoesNotContain("goToInboxButton", screen);
                Assert.DoesNotContain("successOkayButton", screen);
                game.Run(1f);
                game.Click("failureOkayButton");
                game.WaitGone("RedeemCodeResponseDialog(Clone)");
                Assert.Contains(Container + "RedeemCodeDialog(Clone)\n", UiConsole.Show());
                game.Click("RedeemCodeDialog(Clone)/backButton");
                game.WaitGone("RedeemCodeDialog(Clone)");
                game.WaitFor(Container + "NewSettingDialog(Clone)\n");
            }
        }

        [Fact]
        public void ABattleCinematicLoadsItsSceneAndEndsWithItsTimeline()
        {
            using (GameSession game = new GameSession())
            {
                game.StartAsGuest();
                // The cinematic is started through its manager directly, not through the UI.
                Singleton<CinematicManager>.Instance.Play(CinematicScene.Intro);
                Assert.True(Singleton<CinematicManager>.Instance.IsPlaying);
                Stopwatch clock = Stopwatch.StartNew();
                // The loop runs for up to 10 s of real time while the cinematic plays.
                while (Singleton<CinematicManager>.Instance.IsPlaying && clock.Elapsed.TotalSeconds < 10)
                {
                    game.Run(0.1f);
                }
                Assert.False(Singleton<CinematicManager>.Instance.IsPlaying);
                game.Run(1f);
                // Once it ends, no TimelineTracker is left in the scene.
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<TimelineTracker>());
                game.WaitGone("CinematicDialog(Clone)");
            }
        }

        [Fact]
        public void ClaimingTheFreeLootBoxSchedulesTheLocalNotificationForTheNextOne()
        {
            using (GameSession game = new GameSession())
            {
                game.StartAsGuest();
                // A new player's daily rewards button shows its badge before the claim.
                game.WaitFor(Menu + "/dailyRewardsButton/dailyRewardsUINotification/icon");
                game.Run(1f);
                string log = GameSession.Logged(() =>
                {
                    game.Click(Menu + "/dailyRewardsButton");
                    game.WaitForServer("\"action\":\"get_free_loot_box\"");
                    game.Run(1f);
                });
                // The pattern accepts any time made of digits, colons, spaces and dashes, followed
                // by the notification's title and text.
                Assert.Matches("Local notification scheduled for [0-9: -]+: Free loot box - Your free loot box is ready.\n", log);
                // After the claim the badge is gone.
                Assert.DoesNotContain(Menu + "/dailyRewardsButton/dailyRewardsUINotification/icon", UiConsole.Show());
            }
        }

        [Fact]
        public void ADeclinedClanRequestIsShownAsAToastOnTheMenuAndMarkedSeen()
        {
            using (GameSession game = new GameSession())
            {
                game.StartAsGuest();
                // The guest this client plays, who is the requester in the clan calls below.
                string player = CurrentPlayer.Profile.PlayerId;

                // Two other players each found a clan that takes requests, get this player's request and decline it.
                foreach (string name in new[] { "Decliners", "Refusers" })
                {
                    using (GameServerClient client = new GameServerClient(game.GamePort))
                    {
                        // Each leader is a new user registered over the raw connection.
                        string leader = (string)client.Call("register_user", new JObject { ["region"] = "TH" })["user"]["player_id"];
                        // Type 1 takes requests, so the join request must come back SENT.
                        string clan = GameServerClient.CreateClan(game, leader, name, 1);
                        Assert.Equal("SENT", (string)client.Call("clan_join_request", new JObject { ["player_id"] = player, ["clan_id"] = clan })["status"]);
                        client.Call("decline_join_request", new JObject { ["clan_member_id"] = leader, ["requester_id"] = player, ["clan_id"] = clan });
                    }
                }

                // Each decline is a toast of its own, the second once the first has gone.
                Engine.Reset();
                Singleton.ClearAllSingleton();
                // The toasts are looked for only after the restart.
                game.Launch();
                string toast = "InGameNotificationManager/notificationCanvas/Clan/titleText  text \"";
                // Which decline shows first is not fixed, so the first toast's clan name is
                // captured and the other one is expected next.
                string first = System.Text.RegularExpressions.Regex.Match(game.WaitFor(toast), toast + "(\\w+)\"").Groups[1].Value;
                Assert.Contains(first, new[] { "Decliners", "Refusers" });
                string second = first == "Decliners" ? "Refusers" : "Decliners";
                game.WaitFor(toast + second + "\"");
                // By the time the second toast shows, the first has gone.
                Assert.DoesNotContain(toast + first, UiConsole.Show());
                // A won match progresses both quests: once the battle's result allows it, each one's toast shows, the second once
                // the first has gone.
                MonoSingleton<TaltaTix.Hope.QuestManagement.QuestManager>.Instance.SetIsInGameNotificationAllowed(true);
                using (GameServerClient client = new GameServerClient(game.GamePort))
                {
                    // match_res 1 ends the tutorial match as a win for this player.
                    client.Call("end_tutorial_pvp_match", new JObject { ["player_id"] = player, ["match_res"] = "1" });
                }
                game.WaitFor("InGameNotificationManager/notificationCanvas/Quest/titleText  text \"Q Tut 01\"");
                game.WaitFor("InGameNotificationManager/notificationCanvas/Quest/titleText  text \"Q Win 3\"");
                // The client sends mark_decline_seen with this player's id and the seen clan ids.
                game.WaitForServer("\"action\":\"mark_decline_seen\",\"params\":{\"apiVersion\":\"1\",\"clan_ids\":\"[^}]*\"player_id\":\"" + player + "\"");
            }
        }
    }
}
