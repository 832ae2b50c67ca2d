/*
 * Boots the game client in a fixed chain of steps, each started by the callback of the one before.
 * Start sets the JSON defaults and localization, then Initialize sets up the local subsystems,
 * shows the title dialog and fetches the remote config, retrying until it succeeds. A valid config
 * adds the server connections and connects the game server. Its Connected event starts the
 * localization download, and once that is parsed, authentication is set up, automatically or
 * through the title dialog's login. A successful login starts the per-player systems and an asset
 * bundle download that ends in the MainMenu state. Most connection or login failures go through
 * ShowErrorDialog, which shows one dialog and then restarts the game.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.ErrorTracker;
using TaltaTix.GameScene;
using TaltaTix.GameState;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Configs;
using TaltaTix.Hope.ErrorTracking;
using TaltaTix.Hope.NotificationManagement;
using TaltaTix.Hope.Purchase;
using TaltaTix.Hope.QuestManagement;
using TaltaTix.Hope.QuestManagement.ServerEventResponseData;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Hope.UI.AssetBundle;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.Settings;
using TaltaTix.Hope.UI.Title;
using TaltaTix.Hope.UI.Transition;
using TaltaTix.Hope.Utilities;
using TaltaTix.Localization;
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Utilities;
using TaltaTix.Dialog;
using TaltaTix.DeviceManagement;
using TaltaTix.Sound.Config;
using TaltaTix.Sound.Enum;
using TaltaTix.Sound;
using TaltaTix.UserAuthentication;
using TaltaTix.ResourceMamanagement;
using TaltaTix.SocialMedia;
using TaltaTix.RemoteNotification;
using TaltaTix.Store;
using TaltaTix.Hope.AchievementsManagement;
using TaltaTix.Hope.AchievementsManagement.ServerEventResponseData;
using TaltaTix.Log;
using TaltaTix.Hope.RemoteConfigs;
using TaltaTix.Hope.UI.News;
using TaltaTix.Hope.BadWords;
using TaltaTix.Hope.News;

namespace TaltaTix.Hope
{
    /// <summary>
    /// Unity component whose Start begins the boot chain; the private fields below carry state
    /// between the asynchronous callbacks that follow.
    /// </summary>
    public class MainLoader : MonoBehaviour
    {
        /// <summary>
        /// Compared with PlayerService.LastErrorResponse.StatusCode after a failed login; a match
        /// clears the local player and shows login again instead of the restart dialog.
        /// </summary>
        private const int invalidUserErrorCode = 4004;
        /// <summary>
        /// Region that Start passes to Initialize; it selects the environment configs and is given
        /// to analytics.
        /// </summary>
        private const string DefaultRegion = "Thailand";

        /// <summary>
        /// Resource names used with the region by ConfigsHelper.GetEnvironmentConfig in Initialize;
        /// the localization config is loaded directly by path in Start.
        /// </summary>
        private const string remoteConfigSettingsFileName = "RemoteConfigSettings";
        private const string errorTrackerConfigName = "ErrorTrackerConfig";
        private const string localizationConfigPath = "LocalizationConfig";
        /// <summary>
        /// Threshold in seconds for OnMessageDelayed: a game server delay of 12.5 reaches it and
        /// shows the restart dialog, while 4 is ignored.
        /// </summary>
        private const float requestTimeout = 10f;

        /// <summary>
        /// Inspector-assigned assets, handed to SoundManager in InitSound, QualitySettingsManager
        /// in Initialize and LocalizationManager in Start.
        /// </summary>
        [SerializeField] private SoundConfig soundConfig = null;
        [SerializeField] private QualityRequirementSettings qualityRequirementSettings = null;
        [SerializeField] private TextAsset preloadedLocalization = null;

        /// <summary>
        /// Both are loaded in Initialize; remoteConfigSettings is read again on every
        /// FetchRemoteConfig retry for its URL.
        /// </summary>
        private ErrorTrackerSettings errorTrackerConfig = null;
        private RemoteConfigSettings remoteConfigSettings = null;
        /// <summary>
        /// Latch for ShowErrorDialog: the first call sets it and every later call is skipped, so
        /// only one restart dialog can appear; nothing in this class sets it back to false.
        /// </summary>
        private bool fatalError = false;
        /// <summary>
        /// Created once in Initialize, then reused by ShowLogin and handed to the asset bundle
        /// progress dialog after login.
        /// </summary>
        private TitleDialog titleDialog = null;
        private string region;
        /// <summary>
        /// Set by OnForceUpdateOccurred so that the disconnect that may follow does not show the
        /// restart dialog over the force-update message.
        /// </summary>
        private bool isForcedUpdate = false;

        /// <summary>
        /// Builds a new settings object with a new converter list on each call; Start assigns the
        /// method itself to JsonConvert.DefaultSettings, so Json.NET calls it whenever it needs
        /// default settings.
        /// </summary>
        public static JsonSerializerSettings GetJsonSerializerSettings()
        {
            return new JsonSerializerSettings()
            {
                Converters = new List<JsonConverter>()
                {
                    new FPJsonConverter(),
                    new TaltaTix.Utilities.BoolJsonConverter()
                }
            };
        }

        /// <summary>
        /// Unity calls this once. JSON defaults come first so later steps deserialize with these
        /// converters, and localization is set up before anything that can show a localized
        /// message.
        /// </summary>
        private void Start()
        {
            JsonConvert.DefaultSettings = GetJsonSerializerSettings;

            Singleton<LocalizationManager>.Instance.Init(Resources.Load<LocalizationConfig>(localizationConfigPath), preloadedLocalization);
            Initialize(DefaultRegion);
        }

        /// <summary>
        /// Runs the synchronous setup in order, then FetchRemoteConfig starts the asynchronous
        /// chain. The parameter shadows the region field, hence this.region.
        /// </summary>
        private void Initialize(string region)
        {
            this.region = region;

            PresetDialogHelper.Reset();
            Application.targetFrameRate = 60;

            //LoadConfig    
            remoteConfigSettings = ConfigsHelper.GetEnvironmentConfig<RemoteConfigSettings>(region, remoteConfigSettingsFileName);
            // Must be loaded before ErrorTrackerManager.Initialize, which takes it on the next
            // line.
            errorTrackerConfig = ConfigsHelper.GetEnvironmentConfig<ErrorTrackerSettings>(region, errorTrackerConfigName);

            //Init!
            ErrorTrackerManager.Initialize(errorTrackerConfig);
            HopeErrorTrackerHelper.ResetContext();
            Singleton<QualitySettingsManager>.Instance.Initialize(qualityRequirementSettings);
            MonoSingleton<HopeAnalytics>.Instance.Initialize(region);
            // The transition player is set before the first dialog, the title dialog, is shown
            // below.
            MonoSingleton<DialogManager>.Instance.TransitionManager.SetPlayer(new HopeDialogTransitionPlayer());
            Singleton<DeviceManager>.Instance.Init();
            Singleton<PlayerManager>.Instance.Init();
            // States are registered before scene transitions, which refer to the same state IDs.
            InitGameStates();
            InitRemoteNotificationService();
            InitGameScenes();
            ConfigTimeFormat();
            InitSound();

            // OnCurrentPlayerAvailable removes itself when it runs, while the ForceLogout handler
            // stays subscribed.
            Singleton<PlayerManager>.Instance.CurrentPlayerAvailable += OnCurrentPlayerAvailable;
            Singleton<Authentication>.Instance.ForceLogout += OnForceLogout;

            // Unity's Debug.Assert only logs and does not stop execution; it flags a second
            // Initialize on the same instance.
            Debug.Assert(titleDialog == null, "Shouldn't have multiple title dialog");
            titleDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<TitleDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(titleDialog);

            // Comes last, so its callbacks find the title dialog and event handlers already in
            // place.
            FetchRemoteConfig();
        }

        /// <summary>
        /// Also passed as the retry action of the no-internet and maintenance messages, so each
        /// retry fetches the same URL again.
        /// </summary>
        private void FetchRemoteConfig()
        {
            Singleton<BaseRemoteConfigService<RemoteConfig>>.Instance.FetchRemoteConfig(remoteConfigSettings.RemoteConfigURL, OnRemoteConfigFetched);
        }

        /// <summary>
        /// Picks one of three outcomes. A failed request, a null config or a config failing IsValid
        /// shows the no-internet message. A valid config with Maintenance.IsMaintenance true shows
        /// the config's own maintenance title and text. Otherwise the client connects. Both
        /// messages retry by calling FetchRemoteConfig, so this callback can run many times.
        /// </summary>
        private void OnRemoteConfigFetched(bool isSuccess, RemoteConfig config, DownloadRequestResponse response)
        {
            bool isMaintenance = isSuccess && config != null && config.Maintenance != null && config.Maintenance.IsMaintenance;
            if (!isSuccess || config == null || !config.IsValid())
            {
                // Only content that arrived but failed validation is logged; a plain network
                // failure is not.
                if (config != null && !config.IsValid())
                {
                    ValriVex.LogError(LogChannel.Backend, "Invalid remote config file content");
                }

                HopeDialogHelper.ShowMessage(
                    "common/no-internet-title".Get(), "common/no-internet-message".Get(),
                    FetchRemoteConfig);
            }
            else if (isMaintenance)
            {
                HopeDialogHelper.ShowMessage(
                    config.Maintenance.GetTitle(), config.Maintenance.GetMessage(),
                    FetchRemoteConfig);
            }
            else
            {
                // Both connections are registered, but ConnectBackend connects only the game
                // server.
                var gameServer = config.GameServer;
                var chatServer = config.ChatServer;

                MonoSingleton<BackendService>.Instance.AddConnection(gameServer);
                MonoSingleton<BackendService>.Instance.AddConnection(chatServer);
                config.PhotonServer.Apply();

                ConnectBackend();
            }

        }

        /// <summary>
        /// Connects the game server, subscribes the connection event handlers and registers the
        /// server event types. It is called only from the success branch of OnRemoteConfigFetched.
        /// </summary>
        private void ConnectBackend()
        {
            MonoSingleton<BackendService>.Instance.Connect(ConnectionType.GameServer);
            MonoSingleton<BackendService>.Instance.Connected += OnConnected;
            MonoSingleton<BackendService>.Instance.Disconnected += OnDisconnected;
            MonoSingleton<BackendService>.Instance.ConnectionFailed += OnConnectionFailed;
            MonoSingleton<BackendService>.Instance.ForceUpdateOccurred += OnForceUpdateOccurred;
            MonoSingleton<BackendService>.Instance.MessageDelayed += OnMessageDelayed;
            RegisterServerEventDataTypes();
        }

        /// <summary>
        /// Reacts only to the game server. Store setup and the localization download start here,
        /// and the parsed handler is subscribed before Download so its event cannot be missed.
        /// </summary>
        private void OnConnected(ConnectionType connectionType)
        {
            if (connectionType == ConnectionType.GameServer)
            {
                var connection = MonoSingleton<BackendService>.Instance.GetConnection(ConnectionType.GameServer);

                ErrorTrackerManager.SetGameVersion(Application.version);

                InitInAppPurchase();
                Singleton<LocalizationManager>.Instance.LanguageDataParsed += OnLocalizationLoaded;

                Singleton<LocalizationManager>.Instance.Download();
            }
        }

        /// <summary>
        /// Installs the registration handlers before GameAuthentication.Init, initialises resources
        /// and platforms, then starts authentication at once if the default platform is ready, or
        /// waits for its Initialized event.
        /// </summary>
        private void OnLocalizationLoaded()
        {
            Singleton<Authentication>.Instance.PlayerService.SetRegisterUserRequestHandler(CustomRegisterFunction);
            Singleton<Authentication>.Instance.PlayerService.SetSocialRegisterUserRequestHandler(CustomSocialRegisterFunction);
            Singleton<GameAuthentication<PlayerData, GameData>>.Instance.Init();

            Singleton<ResourceManager>.Instance.Init();

            Singleton<PlatformManager>.Instance.Initialize();
            Singleton<PlatformManager>.Instance.SetDefault(PlatformType.Facebook);
            ISocialMediaPlatform defaultPlatform = Singleton<PlatformManager>.Instance.GetDefault();
            if (defaultPlatform.IsInitialized())
            {
                SetupAuthenticationMethod();
            }
            else
            {
                defaultPlatform.Initialized += OnSocialPlatformInitialized;
            }

            // Unsubscribes so that a later LanguageDataParsed event does not run the
            // authentication setup again.
            Singleton<LocalizationManager>.Instance.LanguageDataParsed -= OnLocalizationLoaded;
        }

        /// <summary>
        /// Failure shows the restart dialog. The handler unsubscribes from the platform GetDefault
        /// returns now, which is the one it subscribed to as long as the default has not changed.
        /// </summary>
        private void OnSocialPlatformInitialized(bool isSuccess, string message)
        {
            if (isSuccess)
            {
                SetupAuthenticationMethod();
            }
            else
            {
                ShowErrorDialog("common/misc/error".Get(), "social/not-connected-dialog/message-failed-to-connect".Get());
            }

            Singleton<PlatformManager>.Instance.GetDefault().Initialized -= OnSocialPlatformInitialized;
        }

        /// <summary>
        /// A local player file or an existing platform login authenticates directly; otherwise the
        /// user must log in through the title dialog.
        /// </summary>
        private void SetupAuthenticationMethod()
        {
            if (Singleton<Authentication>.Instance.PlayerService.HasLocalFile() || Singleton<PlatformManager>.Instance.GetDefault().IsLoggedIn())
            {
                StartAuthentication();
            }
            else
            {
                ShowLogin();
            }
        }

        /// <summary>
        /// Removing first keeps exactly one subscription when ShowLogin runs again after the
        /// invalid-user path, because removing an absent handler does nothing in C#.
        /// </summary>
        private void ShowLogin()
        {
            titleDialog.Authenticate -= StartAuthentication;
            titleDialog.Authenticate += StartAuthentication;
            titleDialog.ShowLogin();
        }

        /// <summary>
        /// The callback has three outcomes: success starts the per-player systems, the invalid-user
        /// status returns to login, and any other failure shows the restart dialog.
        /// </summary>
        private void StartAuthentication()
        {
            Singleton<GameAuthentication<PlayerData, GameData>>.Instance.Authenticate((success, message) =>
            {
                // Only logs in development builds; the failure branches below still run.
                Debug.Assert(success, "Authentication failed!");

                if (success)
                {
                    //Analytics
                    string playerId = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData.User.PlayerId;
                    bool isNewPlayer = Singleton<Authentication>.Instance.PlayerService.IsNewPlayer;
                    MonoSingleton<HopeAnalytics>.Instance.LoggedIn(playerId, isNewPlayer);

                    //Error Tracker
                    HopeErrorTrackerHelper.SetGameDataVersion(Singleton<Authentication>.Instance.GameDataService.DataVersion);
                    HopeErrorTrackerHelper.SetGameDataHash(Singleton<Authentication>.Instance.GameDataService.DataHash);

                    
                    // These run only after login because, for example, InitClanSystem reads the
                    // clan ID from the logged-in player's data.
                    InitQuest();
                    InitAchievements();
                    InitClanSystem();
                    InitInGameNotifications();
                    BadWordLoader.InitBadWordFilter();
                    Singleton<NewsManager>.Instance.Init();

                    // When all downloads finish, ChangeToMainMenuScene moves from Loading to
                    // MainMenu, a transition registered in InitGameStates and mapped to the
                    // MainMenu scene in InitGameScenes.
                    var progressDialog = AssetBundleProgressDialog.Show();
                    progressDialog.AllDownloadFinished += ChangeToMainMenuScene;
                    progressDialog.Init(titleDialog);
                }
                else if (Singleton<Authentication>.Instance.PlayerService.LastErrorResponse != null
                    && Singleton<Authentication>.Instance.PlayerService.LastErrorResponse.StatusCode == invalidUserErrorCode)
                {
                    // Read before the player data is switched to null, so the ID reported to the
                    // error tracker is the one that failed.
                    string failedToSavePlayerId = Singleton<Authentication>.Instance.PlayerService.PlayerID;

                    Singleton<Authentication>.Instance.PlayerService.SwitchPlayerData(null);
                    // The user can log in again without a restart, since this path does not touch
                    // fatalError.
                    ShowLogin();

                    ErrorTrackerManager.SetUserID(failedToSavePlayerId);
                    ErrorTrackerManager.Log(Singleton<Authentication>.Instance.PlayerService.LastErrorResponse.ExceptionMessage, string.Empty, LogType.Error);
                }
                else
                {
                    // The failure message from the callback is inserted into the localized
                    // template with string.Format.
                    ShowErrorDialog("title/authentication-fail-title".Get(), string.Format("title/authentication-fail-message".Get(), message));
                }
            });
        }
        /// <summary>
        /// One-shot handler that tags error reports with the player ID, then unsubscribes.
        /// </summary>
        private void OnCurrentPlayerAvailable()
        {
            ErrorTrackerManager.SetUserID(Singleton<PlayerManager>.Instance.CurrentPlayer.Profile.PlayerId);
            Singleton<PlayerManager>.Instance.CurrentPlayerAvailable -= OnCurrentPlayerAvailable;
        }

        /// <summary>
        /// Handed to PlayerService in OnLocalizationLoaded; builds a HopeRegisterUser carrying the
        /// region.
        /// </summary>
        private RegisterUser CustomRegisterFunction(string region, System.Action<Response> callback)
        {
            return new HopeRegisterUser(new HopeRegisterUser.Params() { Region = region }, callback);
        }

        /// <summary>
        /// Same as CustomRegisterFunction, but also carries the social network ID.
        /// </summary>
        private RegisterUser CustomSocialRegisterFunction(string region, string socialNetworkID, System.Action<Response> callback)
        {
            return new HopeRegisterUser(new HopeRegisterUser.Params() { Region = region, SocialID = socialNetworkID }, callback);
        }

        /// <summary>
        /// Applies the saved background and effect volumes after SoundManager.Init has received the
        /// config.
        /// </summary>
        private void InitSound()
        {
            Singleton<SoundManager>.Instance.Init(soundConfig);
            Singleton<SoundManager>.Instance.SetVolume(SoundGroupID.Background, Singleton<SettingsManager>.Instance.GetBackgroundVolume());
            Singleton<SoundManager>.Instance.SetVolume(SoundGroupID.Effect, Singleton<SettingsManager>.Instance.GetEffectVolume());
        }

        private void InitQuest()
        {
            MonoSingleton<QuestManager>.Instance.Init();
        }

        private void InitAchievements()
        {
            MonoSingleton<AchievementsManager>.Instance.Init();
        }

        /// <summary>
        /// Passes the logged-in player's clan ID, with null as the second argument.
        /// </summary>
        private void InitClanSystem()
        {
            Singleton<ClanSystem>.Instance.Initialize(CurrentPlayer.Data.User.ClanID, null);
        }

        /// <summary>
        /// Registers the states and the directed pairs allowed between them, starting in Loading.
        /// BattleRound and BattleRoundResult lead to each other to allow several rounds.
        /// BattleReconnection is entered only from BattleIntroduction, BattleRound or
        /// BattleRoundResult and leads only to MainMenu. No pair leads back to Loading.
        /// </summary>
        private void InitGameStates()
        {
            var gameStateList = new GameStateModel[]
            {
                new GameStateModel((int)Enums.GameStateID.Loading, "Loading"),
                new GameStateModel((int)Enums.GameStateID.MainMenu, "MainMenu"),
                new GameStateModel((int)Enums.GameStateID.BattleMatchmaking, "BattleMatchmaking"),
                new GameStateModel((int)Enums.GameStateID.BattleIntroduction, "BattleIntroduction"),
                new GameStateModel((int)Enums.GameStateID.BattleRound, "BattleRound"),
                new GameStateModel((int)Enums.GameStateID.BattleRoundResult, "BattleRoundResult"),
                new GameStateModel((int)Enums.GameStateID.BattleResult, "BattleResult"),
                new GameStateModel((int)Enums.GameStateID.BattleReconnection, "BattleReconnection"),
                new GameStateModel((int)Enums.GameStateID.BattleReplayPreparation, "BattleReplayPreparation"),
                new GameStateModel((int)Enums.GameStateID.BattleReconnectionMatchmaking, "BattleReconnectionMatchmaking"),
                new GameStateModel((int)Enums.GameStateID.InAppPurchase, "InAppPurchase"),
                new GameStateModel((int)Enums.GameStateID.SpecialOffers, "SpecialOffers"),
                new GameStateModel((int)Enums.GameStateID.BattleTutorialStart, "BattleTutorialStart"),
                new GameStateModel((int)Enums.GameStateID.BattleFriendlyMatchStart, "BattleFriendlyMatchStart"),
            };

            var gameStateTransitionList = new GameStateTransition[]
            {
                new GameStateTransition((int)Enums.GameStateID.Loading, (int)Enums.GameStateID.MainMenu),
                new GameStateTransition((int)Enums.GameStateID.MainMenu, (int)Enums.GameStateID.BattleMatchmaking),
                new GameStateTransition((int)Enums.GameStateID.BattleMatchmaking, (int)Enums.GameStateID.MainMenu),
                new GameStateTransition((int)Enums.GameStateID.BattleMatchmaking, (int)Enums.GameStateID.BattleIntroduction),
                new GameStateTransition((int)Enums.GameStateID.BattleIntroduction, (int)Enums.GameStateID.BattleRound),
                new GameStateTransition((int)Enums.GameStateID.BattleRound, (int)Enums.GameStateID.BattleRoundResult),
                new GameStateTransition((int)Enums.GameStateID.BattleRoundResult, (int)Enums.GameStateID.BattleRound),
                new GameStateTransition((int)Enums.GameStateID.BattleRoundResult, (int)Enums.GameStateID.BattleResult),
                new GameStateTransition((int)Enums.GameStateID.BattleResult, (int)Enums.GameStateID.MainMenu),
                new GameStateTransition((int)Enums.GameStateID.BattleReconnection, (int)Enums.GameStateID.MainMenu),

                new GameStateTransition((int)Enums.GameStateID.BattleRound, (int)Enums.GameStateID.BattleReconnection),
                new GameStateTransition((int)Enums.GameStateID.BattleRoundResult, (int)Enums.GameStateID.BattleReconnection),
                new GameStateTransition((int)Enums.GameStateID.BattleIntroduction, (int)Enums.GameStateID.BattleReconnection),

                new GameStateTransition((int)Enums.GameStateID.MainMenu, (int)Enums.GameStateID.BattleReplayPreparation),
                new GameStateTransition((int)Enums.GameStateID.BattleReplayPreparation, (int)Enums.GameStateID.BattleIntroduction),

                new GameStateTransition((int)Enums.GameStateID.BattleMatchmaking, (int)Enums.GameStateID.BattleReconnectionMatchmaking),
                new GameStateTransition((int)Enums.GameStateID.BattleReconnectionMatchmaking, (int)Enums.GameStateID.MainMenu),

                new GameStateTransition((int)Enums.GameStateID.BattleRound, (int)Enums.GameStateID.MainMenu),
                new GameStateTransition((int)Enums.GameStateID.BattleRoundResult, (int)Enums.GameStateID.MainMenu),

                new GameStateTransition((int)Enums.GameStateID.InAppPurchase, (int)Enums.GameStateID.MainMenu),
                new GameStateTransition((int)Enums.GameStateID.SpecialOffers, (int)Enums.GameStateID.MainMenu),

                new GameStateTransition((int)Enums.GameStateID.MainMenu, (int)Enums.GameStateID.InAppPurchase),
                new GameStateTransition((int)Enums.GameStateID.MainMenu, (int)Enums.GameStateID.SpecialOffers),

                new GameStateTransition((int)Enums.GameStateID.MainMenu, (int)Enums.GameStateID.BattleTutorialStart),
                new GameStateTransition((int)Enums.GameStateID.BattleTutorialStart, (int)Enums.GameStateID.BattleIntroduction),
                
                new GameStateTransition((int)Enums.GameStateID.MainMenu, (int)Enums.GameStateID.BattleFriendlyMatchStart),
                new GameStateTransition((int)Enums.GameStateID.BattleFriendlyMatchStart, (int)Enums.GameStateID.BattleIntroduction),
            };

            // Loading is the initial state, and its only listed exit is MainMenu.
            Singleton<GameStateManager>.Instance.Init(gameStateList, gameStateTransitionList, (int)Enums.GameStateID.Loading);
        }

        /// <summary>
        /// Attaches scene names to specific state pairs, each of which is also a transition
        /// registered in InitGameStates. The three battle starts into BattleIntroduction use
        /// BattleSceneTransition and the replay uses ReplaySceneTransition, all loading "Battle",
        /// while the exits to MainMenu use plain GameSceneTransition.
        /// </summary>
        private void InitGameScenes()
        {
            var gameSceneTransitionList = new GameSceneTransition[]
            {
                new GameSceneTransition((int)Enums.GameStateID.Loading, (int)Enums.GameStateID.MainMenu, "MainMenu"),
                new GameSceneTransition((int)Enums.GameStateID.BattleReconnection, (int)Enums.GameStateID.MainMenu, "MainMenu"),
                new GameSceneTransition((int)Enums.GameStateID.BattleResult, (int)Enums.GameStateID.MainMenu, "MainMenu"),

                new BattleSceneTransition((int)Enums.GameStateID.BattleMatchmaking, (int)Enums.GameStateID.BattleIntroduction, "Battle"),
                new BattleSceneTransition((int)Enums.GameStateID.BattleTutorialStart, (int)Enums.GameStateID.BattleIntroduction, "Battle"),
                new BattleSceneTransition((int)Enums.GameStateID.BattleFriendlyMatchStart, (int)Enums.GameStateID.BattleIntroduction, "Battle"),

                new ReplaySceneTransition((int)Enums.GameStateID.BattleReplayPreparation, (int)Enums.GameStateID.BattleIntroduction, "Battle"),
                new GameSceneTransition((int)Enums.GameStateID.BattleRound,(int)Enums.GameStateID.MainMenu,"MainMenu"),
                new GameSceneTransition((int)Enums.GameStateID.BattleRoundResult,(int)Enums.GameStateID.MainMenu,"MainMenu"),
            };

            Singleton<GameSceneManager>.Instance.Init(gameSceneTransitionList);
            // Scene loading for these transitions goes through a new SceneTransitionHandler's
            // LoadScene.
            Singleton<GameSceneManager>.Instance.SetSceneLoadHandler(new UI.SceneTransitionHandler().LoadScene);
        }

        /// <summary>
        /// Called from OnConnected, so the store starts after the game server connects. It gets
        /// five criterion validators and a receipt validation request, and completed purchases go
        /// to StorePurchaseDoneHandler.
        /// </summary>
        private void InitInAppPurchase()
        {
            CriterionValidator[] criterionValidators = new CriterionValidator[]
            {
               new ReachLevelCriterionValidator(),
               new ReachRankCriterionValidator(),
               new WinStreakCriterionValidator(),
               new LoseStreakCriterionValidator(),
               new HadSpecificCardCriterionValidator()
            };

            Singleton<TAStoreService>.Instance.Init(criterionValidators, new ReceiptValidationRequest(), true);
            Singleton<TAStoreService>.Instance.PurchaseDone += StorePurchaseDoneHandler.OnPurchaseDone;
        }

        private void InitRemoteNotificationService()
        {
            Singleton<RemoteNotificationService>.Instance.Init();
        }

        private void InitInGameNotifications()
        {
            MonoSingleton<InGameNotificationManager>.Instance.Init();
        }

        /// <summary>
        /// Target of the progress dialog's AllDownloadFinished event after login.
        /// </summary>
        private void ChangeToMainMenuScene()
        {
            Singleton<GameStateManager>.Instance.GoToState((int)Enums.GameStateID.MainMenu);
        }

        /// <summary>
        /// The date pattern uses .NET custom format specifiers: two-digit day, abbreviated month
        /// name and four-digit year. Each unit format holds a {0} placeholder followed by a unit
        /// letter.
        /// </summary>
        private void ConfigTimeFormat()
        {
            var formatConfig = new TaltaTix.Utilities.TimeFormat.FormatConfig()
            {
                DateFormat = "dd MMM yyyy",
                DayFormat = "{0}D",
                HourFormat = "{0}H",
                MinuteFormat = "{0}M",
                SecondFormat = "{0}S"
            };
            TaltaTix.Utilities.TimeFormat.SetConfig(formatConfig);
        }

        /// <summary>
        /// Maps game server event names to the types for their data. START_MATCH and
        /// START_TOURNAMENT_MATCH share MatchmakingData, and the other names come from each
        /// response type's ActionName.
        /// </summary>
        private void RegisterServerEventDataTypes()
        {
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, "JOINED_CLAN", typeof(JoinedClanEvent));
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, "DECLINE_JOIN_REQUEST", typeof(DeclinedClanEvent));
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, "START_MATCH", typeof(MatchmakingData));
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, "START_TOURNAMENT_MATCH", typeof(MatchmakingData));
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, NewQuestResponse.ActionName, typeof(NewQuestResponse));
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, QuestProgressionResponse.ActionName, typeof(QuestProgressionResponse));
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, QuestCompleteResponse.ActionName, typeof(QuestCompleteResponse));
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, TutorialFinishedQuestsResponse.ActionName, typeof(TutorialFinishedQuestsResponse));
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, AchievementProgressionResponse.ActionName, typeof(AchievementProgressionResponse));
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, NewsDataResponse.ActionName, typeof(NewsDataResponse));
            MonoSingleton<BackendService>.Instance.SetServerEventDataType(ConnectionType.GameServer, GameProductServerEvent.ActionName, typeof(GameProductServerEvent));
        }

        /// <summary>
        /// Bypasses ShowErrorDialog, so fatalError neither blocks this message nor is set by it.
        /// Its button opens the response's store URL and quits the application.
        /// </summary>
        private void OnForceUpdateOccurred(ConnectionType connectionType, ForceUpdateResponse response)
        {
            isForcedUpdate = true;
            HopeDialogHelper.ShowMessage(
                 "common/force-update-title".Get(), "common/force-update-message".Get(),
                 () =>
                 {
                     Application.OpenURL(response.StoreURL);
                     Application.Quit();
                 });
        }

        /// <summary>
        /// Chat server disconnects are ignored, and so is a game server disconnect once a forced
        /// update has been signalled.
        /// </summary>
        private void OnDisconnected(ConnectionType connectionType)
        {
            if (connectionType == ConnectionType.GameServer
               && !isForcedUpdate)
            {
                ShowErrorDialog("common/disconnect-title".Get(), "common/disconnect-message".Get());
            }
        }

        /// <summary>
        /// Only a failed game server connection is fatal; the result is the same restart dialog as
        /// a lost connection.
        /// </summary>
        private void OnConnectionFailed(ConnectionType connectionType)
        {
            if (connectionType == ConnectionType.GameServer)
            {
                ShowErrorDialog("common/no-internet-title".Get(), "common/no-internet-message".Get());
            }
        }

        private void OnForceLogout()
        {
            ShowErrorDialog("common/force-logout-title".Get(), "common/force-logout-message".Get());
        }

        /// <summary>
        /// Closes the loading overlay if it is showing, then shows the restart dialog when a game
        /// server message is delayed by at least requestTimeout seconds.
        /// </summary>
        private void OnMessageDelayed(ConnectionType connectionType, float delayedSeconds)
        {
            if (connectionType == ConnectionType.GameServer
               && delayedSeconds >= requestTimeout)
            {
                if(LoadingOverlay.IsShowing)
                {
                    LoadingOverlay.LoadingFinish();
                }
                ShowErrorDialog("common/no-internet-title".Get(), "common/no-internet-message".Get());
            }
        }

        /// <summary>
        /// Shows at most one dialog per run. For example, a disconnect followed by a message delay
        /// shows only the disconnect dialog. Closing it restarts the game into the "Loader" scene,
        /// keeping the objects in Configs.GameRestart.ExcludedObjectList.
        /// </summary>
        private void ShowErrorDialog(string title, string message)
        {
            if (!fatalError)
            {
                fatalError = true;
                HopeDialogHelper.ShowMessage(
                    title, message,
                    () => TaltaTix.Utilities.GameRestart.RestartGame("Loader", Configs.GameRestart.ExcludedObjectList));
            }
        }
    }
}
