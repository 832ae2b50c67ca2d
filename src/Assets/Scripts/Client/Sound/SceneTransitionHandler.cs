/*
 * Runs scene changes behind a full-screen overlay and lets the player pick a UI background.
 * SceneTransitionHandler starts its coroutines on the DialogManager singleton and keeps one
 * transition at a time in currentTransition. During tutorials it parks a battle transition in
 * battleTransition until the tutorial routine loads it. A normal change shows and locks the
 * overlay, closes some dialogs, loads the scene, runs a tutorial step when one applies, then
 * unlocks and hides the overlay. BackgroundChooseDialog builds one item per background, highlights
 * the clicked one, and on OK stores the choice and raises BackgroundSelected before closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TaltaTix.GameScene;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI.AssetBundle;
using TaltaTix.Hope.UI.BackgroundsManagement;
using TaltaTix.Hope.UI.BattleFlow;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UI.Title;
using TaltaTix.Hope.UI.Transition;
using TaltaTix.Utilities;
using TaltaTix.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI
{
    public class SceneTransitionHandler
    {
        private readonly TransitionOverlay overlay;
        private Coroutine currentTransition;
        private BattleSceneTransition battleTransition;

        private readonly int[] gameplayStates = new int[] { 3, 13, 14, 9 };
        private readonly Type[] autoCloseDialogs = new Type[] { typeof(TitleDialog), typeof(RankProgressDialog) };

        public SceneTransitionHandler()
        {
            // The overlay comes from the DialogReferenceHolder on the DialogManager object, so
            // that singleton must exist when the handler is constructed.
            overlay = MonoSingleton<DialogManager>.Instance.GetComponent<DialogReferenceHolder>().TransitionOverlay;
        }

        /// <summary>
        /// During a tutorial, a battle transition is only stored here; TutorialGameplayRoutine,
        /// waiting inside a running scene transition, loads it later. Any other request stops the
        /// running transition first, so a new request replaces an unfinished one instead of running
        /// beside it.
        /// </summary>
        public void LoadScene(GameSceneTransition transition)
        {
            bool isTutorial = IsTutorialTransition();
            if (isTutorial && transition is BattleSceneTransition)
            {
                battleTransition = transition as BattleSceneTransition;
            }
            else
            {
                if (currentTransition != null)
                {
                    StopCoroutine(currentTransition);
                }

                // Battle transitions skip the overlay entirely and only wait for PlaceDialog
                // before loading.
                if (transition is BattleSceneTransition)
                {
                    currentTransition = StartCoroutine(NormalBattleTransitionRoutine(transition));
                }
                else
                {
                    currentTransition = StartCoroutine(SceneTransitionRoutine(transition));
                }
            }
        }

        private bool IsTutorialTransition()
        {
            return MonoSingleton<TutorialManager>.Instance.IsInitialBattleTutorial() || IsTutorialCustomize();
        }

        /// <summary>
        /// True when the tutorial has reached CombatCharacterComplete but the current profile has
        /// not created a character yet.
        /// </summary>
        private bool IsTutorialCustomize()
        {
            return MonoSingleton<TutorialManager>.Instance.Checkpoint == TutorialCheckpoint.CombatCharacterComplete
                && !CurrentPlayer.Profile.CharacterCreated;
        }

        private IEnumerator NormalBattleTransitionRoutine(GameSceneTransition transition)
        {
            yield return new WaitDialogOpened(typeof(PlaceDialog));
            transition.LoadScene();
            yield return new WaitSceneChanged();
            // Clearing the reference records that nothing is running, so the next LoadScene has
            // nothing to stop.
            currentTransition = null;
        }

        private IEnumerator SceneTransitionRoutine(GameSceneTransition transition)
        {
            // The overlay is shown before any dialog closes or the scene loads, so those changes
            // happen behind it.
            yield return StartCoroutine(StartTransition());
            // The wait for dialog transitions happens only when CloseDialogs actually closed
            // something; otherwise loading starts at once.
            if (CloseDialogs())
            {
                yield return new WaitAllDialogTransitionEnded();
            }
            transition.LoadScene();
            yield return new WaitSceneChanged();

            // The tutorial checks run after the scene change, against the tutorial state at that
            // moment, and at most one tutorial routine runs.
            if (MonoSingleton<TutorialManager>.Instance.IsInitialBattleTutorial())
            {
                yield return StartCoroutine(TutorialGameplayRoutine());
            }
            else if (IsTutorialCustomize())
            {
                yield return StartCoroutine(TutorialCharacterCustomizeRoutine());
            }

            yield return StartCoroutine(EndTransition());
            currentTransition = null;
        }

        /// <summary>
        /// Hides the overlay once PlaceDialog is open, then waits until LoadScene has stored a
        /// battle transition and loads it.
        /// </summary>
        private IEnumerator TutorialGameplayRoutine()
        {
            yield return new WaitDialogOpened(typeof(PlaceDialog));
            yield return StartCoroutine(overlay.HideOverlay());
            yield return new WaitUntil(() => battleTransition != null);
            battleTransition.LoadScene();
        }

        private IEnumerator TutorialCharacterCustomizeRoutine()
        {
            // Only delays the end of the transition until a ShopDialog is open.
            yield return new WaitDialogOpened(typeof(ShopDialog));
        }

        private IEnumerator StartTransition()
        {
            // Locking happens before showing, and the lock stays for the whole transition until
            // EndTransition unlocks it.
            overlay.Lock();
            yield return StartCoroutine(overlay.ShowOverlay());
        }

        private IEnumerator EndTransition()
        {
            // An overlay whose object has been destroyed is skipped; the routine then just waits
            // one frame.
            if (overlay != null && overlay.gameObject != null)
            {
                overlay.Unlock();
                // Hiding is skipped when the overlay is already hidden, for example after
                // TutorialGameplayRoutine hid it.
                if (overlay.IsVisible)
                {
                    yield return StartCoroutine(overlay.HideOverlay());
                }
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// Coroutines run on the DialogManager MonoBehaviour because this class is not one; they
        /// stop if that object is deactivated or destroyed.
        /// </summary>
        private Coroutine StartCoroutine(IEnumerator routine)
        {
            return MonoSingleton<DialogManager>.Instance.StartCoroutine(routine);
        }

        private void StopCoroutine(Coroutine routine)
        {
            MonoSingleton<DialogManager>.Instance.StopCoroutine(routine);
        }

        /// <summary>
        /// Closes the asset bundle progress dialog and any open TitleDialog or RankProgressDialog,
        /// returning true if at least one of them was closed.
        /// </summary>
        private bool CloseDialogs()
        {
            bool closed = AssetBundleProgressDialog.CloseDialog();
            foreach (Type dialogType in autoCloseDialogs)
            {
                BaseDialog dialog = MonoSingleton<DialogManager>.Instance.GetDialogByType(dialogType, true);
                if (dialog != null)
                {
                    dialog.Close();
                    closed = true;
                }
            }
            return closed;
        }
    }
}

namespace TaltaTix.Hope.UI.Settings
{
    public class BackgroundChooseDialog : BaseDialog
    {
        /// <summary>
        /// Raised on OK with the chosen background, after it has already been made active.
        /// </summary>
        public Action<UIBackgroundData> BackgroundSelected;

        public override DialogLayer GetDialogLayer { get { return DialogLayer.Normal; } }
        
        [SerializeField]
        private BackgroundChooseDialogItem itemPrefab;
        [SerializeField]
        private RectTransform itemsContainer;
        [SerializeField]
        private Common.HopeButton okButton;
        
        private BackgroundChooseDialogItem selectedItem;
        private readonly List<BackgroundChooseDialogItem> items = new List<BackgroundChooseDialogItem>();
        
        /// <summary>
        /// The preselected item is the one whose Name equals the active background's Name, so
        /// matching is by name, not by object. If no name matches, Find returns null and every item
        /// shows as unselected.
        /// </summary>
        private void Awake()
        {
            UIBackgroundData[] backgrounds = Singleton<UIBackgroundsManager>.Instance.GetBackgrounds();
            UIBackgroundData background = Singleton<UIBackgroundsManager>.Instance.GetActiveBackground();
            
            for (int i = 0; i < backgrounds.Length; i++)
            {
                CreateItem(backgrounds[i]);
            }

            SetSelected(items.Find(x => x.Data.Name == background.Name));

            okButton.ButtonClicked += OnOkButtonClick;
        }

        private void CreateItem(UIBackgroundData background)
        {
            // Passing false to SetParent keeps the prefab's local layout values instead of
            // preserving its world position.
            BackgroundChooseDialogItem item = Instantiate(itemPrefab);
            item.gameObject.transform.SetParent(itemsContainer, false);
            item.SetData(background);
            items.Add(item);
            SetupItem(item);
        }

        private void SetupItem(BackgroundChooseDialogItem item)
        {
            // Each lambda captures its own item, so clicking an item selects exactly that item.
            item.ButtonClicked += () => SetSelected(item);
        }

        private void SetSelected(BackgroundChooseDialogItem item)
        {
            // Every item is updated, which clears the previous highlight when a new one is chosen.
            for (int i = 0; i < items.Count; i++)
            {
                items[i].SetSelected(items[i] == item);
            }
            selectedItem = item;
        }

        private void OnOkButtonClick()
        {
            // The manager is updated before listeners run, so BackgroundSelected handlers already
            // see the new active background.
            Singleton<UIBackgroundsManager>.Instance.SetActiveBackground(selectedItem.Data);
            BackgroundSelected?.Invoke(selectedItem.Data);
            Close();
        }
    }
    
    public class BackgroundChooseDialogItem : Common.HopeButton
    {
        public UIBackgroundData Data { get; private set; }
        
        [SerializeField]
        private GameObject backgroundNormal;
        [SerializeField]
        private GameObject backgroundSelected;
        [SerializeField]
        private Text label;

        public void SetData(UIBackgroundData data)
        {
            Data = data;
            label.text = data.Name;
        }

        /// <summary>
        /// Toggles the two background objects in opposition, so only one of them is visible.
        /// </summary>
        public void SetSelected(bool value)
        {
            backgroundNormal.SetActive(!value);
            backgroundSelected.SetActive(value);
        }
    }
}
