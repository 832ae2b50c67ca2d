// The scenes that Unity would load from assets, built in code: each builder creates the objects the scene holds,
// their serialized references filled with blank placeholders by the engine stand-in, the settings they name
// taken from src/Resources. Nothing here does the game's work.
using System;
using System.Linq;
using System.Reflection;
using TaltaTix.Dialog;
using TaltaTix.Hope;
using TaltaTix.Hope.CinematicManagement;
using TaltaTix.Hope.NotificationManagement;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.NotificationManagement;
using TaltaTix.Sound.Config;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;

namespace Hope.Start
{
    public static class Scenes
    {
        public const string Loader = "Loader";
        public const string MainMenu = "MainMenu";

        public static void Register()
        {
            Engine.RegisterScene(Loader, BuildLoader);
            Battle.Register();
            Prefabs.RegisterCharacterFaces("face_01", "face_02");
            Engine.RegisterScene(MainMenu, () =>
            {
                MainCamera();
                Engine.CreatePlaceholder<TaltaTix.Hope.MainMenu.MainMenu>();
                LootBoxOpeningCamera();
            });
            // The battle's cinematic scenes, loaded on top of it: each holds the timeline its tracker hands the cinematic manager.
            foreach (CinematicScene cinematic in new[] { CinematicScene.Intro, CinematicScene.Outro })
            {
                Engine.RegisterScene(cinematic.Value, () => Engine.CreatePlaceholder<TimelineTracker>());
            }
        }

        // Every scene holds its own camera tagged "MainCamera".
        private static void MainCamera()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
        }

        // The loot box stage's camera, whose animation plays as a box opens.
        private static void LootBoxOpeningCamera()
        {
            GameObject camera = new GameObject("LootBoxOpeningCam");
            camera.tag = "LootBoxOpeningCam";
            camera.AddComponent<Camera>().enabled = false;
            camera.AddComponent<Animator>();
        }

        private static void BuildLoader()
        {
            MainCamera();
            DialogFactory factory = Engine.CreatePrefab<DialogFactory>();
            Set(factory, "dialogPrefabs", typeof(BaseDialog).Assembly.GetTypes()
                .Where(type => typeof(BaseDialog).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
                .Select(type => (BaseDialog)Prefabs.Create(type)).ToArray());

            DialogManager dialogManager = Engine.CreatePlaceholder<DialogManager>(false);
            dialogManager.gameObject.AddComponent<Canvas>();
            Set(dialogManager, "dialogFactory", factory);
            Placeholders.Fill(dialogManager.gameObject.AddComponent<DialogReferenceHolder>());
            dialogManager.gameObject.SetActive(true);
            Keep(dialogManager);
            Keep(new GameObject("EventSystem").AddComponent<EventSystem>());
            Keep(Engine.CreatePlaceholder<LoadingOverlay>());
            TutorialManager tutorialManager = Engine.CreatePlaceholder<TutorialManager>();
            // The tutorial panel's prefab: the dark curtain image over the dialog, and the panel's own parts.
            TaltaTix.Hope.UI.Tutorial.TutorialPanel tutorialPanel = Engine.CreatePrefab<TaltaTix.Hope.UI.Tutorial.TutorialPanel>();
            tutorialPanel.gameObject.AddComponent<UnityEngine.UI.Image>();
            Prefabs.Sounds((Component)Get(tutorialPanel, "nextButton"));
            Placeholders.SetField(Get(tutorialManager, "uiHandler"), "uiPanel", tutorialPanel.transform);
            // The tutorial's highlighters stay until the tutorial takes them back (a player may read a step for long).
            ((TaltaTix.Pooling.PoolOptions)Get(Get(tutorialManager, "uiHandler"), "poolOptions")).ForceReturn = false;
            Keep(tutorialManager);
            Keep(InGameNotifications());
            Keep(Engine.CreatePlaceholder<TaltaTix.Hope.Utilities.GlobalCoroutineStarter>());
            foreach (Component battle in Battle.BuildRig())
            {
                Keep(battle);
            }

            MainLoader loader = Engine.CreatePlaceholder<MainLoader>(false);
            Set(loader, "soundConfig", Resources.Load<SoundConfig>("SoundConfig"));
            Set(loader, "qualityRequirementSettings", Resources.Load<QualityRequirementSettings>("QualityRequirementSettings"));
            Set(loader, "preloadedLocalization", Resources.Load<TextAsset>("PreloadedLocalization"));
            loader.gameObject.SetActive(true);
        }

        // The in-game toast manager holds one item prefab per notification type.
        private static InGameNotificationManager InGameNotifications()
        {
            InGameNotificationManager manager = Engine.CreatePlaceholder<InGameNotificationManager>(false);
            (InGameNotificationType Type, Type Item)[] items =
            {
                (InGameNotificationType.Clan, typeof(ClanInGameNotificationItem)), (InGameNotificationType.Quest, typeof(QuestInGameNotificationItem)),
                (InGameNotificationType.Achievement, typeof(AchievementInGameNotificationItem)),
                (InGameNotificationType.Tournament, typeof(TournamentInGameNotificationItem)),
            };
            Set(manager, "inGameNotificationItemPrefabs", items.Select(item => new InGameNotificationManager.InGameNotificationItemPrefab
            {
                Type = item.Type, Item = (BaseInGameNotificationItem)Prefabs.Create(item.Item),
            }).ToArray());
            // The quest toast's bar fills up in a second.
            Set(((InGameNotificationManager.InGameNotificationItemPrefab[])Get(manager, "inGameNotificationItemPrefabs"))
                .First(prefab => prefab.Type == InGameNotificationType.Quest).Item, "progressBarAnimationTime", 1f);
            manager.gameObject.SetActive(true);
            return manager;
        }

        // The Loader scene's rig lives on in every scene that follows, until a game restart.
        private static void Keep(Component component)
        {
            UnityEngine.Object.DontDestroyOnLoad(component.gameObject);
        }

        private static object Get(object target, string field)
        {
            return Prefabs.Field(target, field);
        }

        private static void Set(object target, string field, object value)
        {
            Prefabs.FieldOf(target, field).SetValue(target, value);
        }
    }
}
