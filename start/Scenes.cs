// The scenes that Unity would load from assets, built in code: each builder creates the objects the scene holds,
// their serialized references filled with blank placeholders by the engine stand-in, the settings they name
// taken from src/Resources. Nothing here does the game's work.
using System;
using System.Linq;
using System.Reflection;
using TaltaTix.Dialog;
using TaltaTix.Hope;
using TaltaTix.Hope.NotificationManagement;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.Common;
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
            Engine.RegisterScene(MainMenu, () =>
            {
                MainCamera();
                Engine.CreatePlaceholder<TaltaTix.Hope.MainMenu.MainMenu>();
            });
        }

        // Every scene holds its own camera tagged "MainCamera".
        private static void MainCamera()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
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
            Keep(Engine.CreatePlaceholder<TutorialManager>());
            Keep(Engine.CreatePlaceholder<InGameNotificationManager>());
            Keep(Engine.CreatePlaceholder<TaltaTix.Hope.Utilities.GlobalCoroutineStarter>());

            MainLoader loader = Engine.CreatePlaceholder<MainLoader>(false);
            Set(loader, "soundConfig", Resources.Load<SoundConfig>("SoundConfig"));
            Set(loader, "qualityRequirementSettings", Resources.Load<QualityRequirementSettings>("QualityRequirementSettings"));
            Set(loader, "preloadedLocalization", Resources.Load<TextAsset>("PreloadedLocalization"));
            loader.gameObject.SetActive(true);
        }

        // The Loader scene's rig lives on in every scene that follows, until a game restart.
        private static void Keep(Component component)
        {
            UnityEngine.Object.DontDestroyOnLoad(component.gameObject);
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
