/*
 * Tests for the dialog framework. The constructor builds three dialog prefabs: a message dialog
 * with an OK button child, a plain panel, and a cover dialog whose private hideOther flag is set.
 * It puts them into a factory prefab's private dialogPrefabs array and injects that factory into a
 * DialogManager before activating the manager. Each test opens dialogs, then calls StepUntil,
 * which advances Engine.Step frame by frame until the expected state appears. Dispose destroys the
 * manager and the factory prefab after each test.
 */
using System;
using System.Reflection;
using TaltaTix.Dialog;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Hope.Tests
{
    // The dialog framework as the Loader scene holds it: a DialogManager whose DialogFactory holds the dialog
    // prefabs, driven frame by frame by the engine stand-in's loop.
    [Collection("Engine")]
    public class DialogManagerTests : IDisposable
    {
        /// <summary>
        /// Minimal concrete dialog on the Normal layer, used as an ordinary dialog shown beside the
        /// message dialog.
        /// </summary>
        public class PanelDialog : BaseDialog
        {
            public override DialogLayer GetDialogLayer => DialogLayer.Normal;
        }

        /// <summary>
        /// Same layer as PanelDialog; it differs only in the hideOther flag the constructor sets on
        /// its prefab.
        /// </summary>
        public class CoverDialog : BaseDialog
        {
            public override DialogLayer GetDialogLayer => DialogLayer.Normal;
        }

        private readonly DialogManager manager;
        private readonly DialogFactory factoryPrefab;

        public DialogManagerTests()
        {
            var messagePrefab = Engine.CreatePrefab<MessageDialog>();
            var okButton = new GameObject("OkButton");
            okButton.AddComponent<RectTransform>();
            okButton.AddComponent<Button>();
            okButton.transform.SetParent(messagePrefab.transform, false);
            var coverPrefab = Engine.CreatePrefab<CoverDialog>();
            // hideOther is declared private on BaseDialog, so it is looked up on that type;
            // GetField on CoverDialog would not find a base class's private field.
            SetField(typeof(BaseDialog), coverPrefab, "hideOther", true);

            factoryPrefab = Engine.CreatePrefab<DialogFactory>();
            SetField(typeof(DialogFactory), factoryPrefab, "dialogPrefabs",
                new BaseDialog[] { messagePrefab, Engine.CreatePrefab<PanelDialog>(), coverPrefab });

            // The factory field is set before SetActive(true), so the manager's activation
            // callbacks run with the factory already in place.
            manager = Engine.CreatePlaceholder<DialogManager>(false);
            SetField(typeof(DialogManager), manager, "dialogFactory", factoryPrefab);
            manager.gameObject.SetActive(true);
        }

        public void Dispose()
        {
            Object.DestroyImmediate(manager.gameObject);
            Object.DestroyImmediate(factoryPrefab.gameObject);
        }

        [Fact]
        public void MessageDialogOpensThenItsOkButtonClosesAndDestroysIt()
        {
            BaseDialog opened = null;
            BaseDialog closed = null;
            manager.DialogOpened += d => opened = d;
            manager.DialogClosed += d => closed = d;
            bool answered = false;

            MessageDialog dialog = DialogHelper.ShowMessage("Title", "Message", () => answered = true);
            // The prefab's persistent OnClick binding of its OK button (runtime listeners are not cloned).
            dialog.GetComponentInChildren<Button>(true).onClick.AddListener(dialog.OnAnswerOk);
            // Opening completes over later frames, so the test steps until the DialogOpened
            // handler has stored the dialog.
            StepUntil(() => !ReferenceEquals(opened, null));

            Assert.Same(dialog, opened);
            Assert.True(dialog.IsOpened && dialog.gameObject.activeInHierarchy && dialog.Interactable);

            Assert.StartsWith("clicked", UiConsole.Click("OkButton"));
            StepUntil(() => !ReferenceEquals(closed, null));

            Assert.Same(dialog, closed);
            Assert.True(answered);
            // Unity's overloaded == reports a destroyed object as null, whereas the
            // ReferenceEquals checks above test only for a plain C# null.
            Assert.True(dialog == null);
            Assert.Null(manager.GetTopDialog());
        }

        [Fact]
        public void ModalDialogStaysOnTopOfNormalDialogsShownAfterIt()
        {
            MessageDialog modal = DialogHelper.ShowMessage("Title", "Message", null);
            PanelDialog panel = Show<PanelDialog>();
            // The panel is shown after the modal, yet the asserts below expect the modal to stay
            // on top and to be the only dialog taking input.
            StepUntil(() => modal.IsOpened && panel.IsOpened);

            Assert.Same(modal, manager.GetTopDialog());
            Assert.True(panel.IsVisible);
            Assert.True(modal.Interactable);
            Assert.False(panel.Interactable);

            modal.OnAnswerOk();
            StepUntil(() => modal == null);

            Assert.Same(panel, manager.GetTopDialog());
            Assert.True(panel.Interactable);
        }

        [Fact]
        public void HideOtherDialogHidesTheDialogsBelowUntilItCloses()
        {
            PanelDialog panel = Show<PanelDialog>();
            StepUntil(() => panel.IsOpened);
            CoverDialog cover = Show<CoverDialog>();
            // Hiding the lower dialog happens during a transition, so the test also waits for
            // IsTransitionRunning to clear.
            StepUntil(() => cover.IsOpened && !DialogManager.IsTransitionRunning);

            Assert.Same(cover, manager.GetTopDialog());
            Assert.False(panel.IsVisible);
            Assert.False(panel.gameObject.activeSelf);

            cover.Close();
            StepUntil(() => cover == null && !DialogManager.IsTransitionRunning);

            Assert.True(panel.IsVisible && panel.gameObject.activeSelf && panel.Interactable);
        }

        private T Show<T>() where T : BaseDialog
        {
            T dialog = manager.Factory.Create<T>();
            manager.ShowDialog(dialog);
            return dialog;
        }

        private static void StepUntil(Func<bool> condition)
        {
            // The condition is checked before each step, so no frame runs if it already holds; at
            // most 30 frames of 1/60 s each are stepped.
            for (int frame = 0; frame < 30 && !condition(); frame++)
            {
                Engine.Step(1f / 60f);
            }
            // The condition is checked once more after the loop, so a state first reached on the
            // 30th frame still passes.
            Assert.True(condition(), "not reached within 30 frames");
        }

        private static void SetField(Type type, object target, string name, object value)
        {
            // With a misspelled name, GetField returns null and the SetValue call throws, which
            // fails the test in its constructor.
            type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
