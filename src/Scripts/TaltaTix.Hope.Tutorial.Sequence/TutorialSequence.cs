/*
 * Runs one tutorial checkpoint as a coroutine and gives subclasses helpers to highlight dialog
 * elements and wait for player input. Routine calls OnStart, logs the start, waits in
 * OnWaitDialogToDisplayRoutine, runs OnUpdateRoutine, and then hands control back to the handler.
 * A subclass must call CreateTutorialPanel before it highlights an element or calls FindElement,
 * because those read tutorialPanel and baseDialog. Highlighting moves an element onto the panel
 * and records its old parent in a static map, and UnHighlightElement or UnHighlightAll moves it
 * back.
 */
using System.Collections;
using System.Collections.Generic;
using System.GameObjectExtensions;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.Tutorial
{
    public abstract class TutorialSequence
    {
        protected readonly ITutorialEventHandler tutorialEventHandler;
        /// <summary>
        /// Each sequence has one trigger. It is reset before each wait and finished by a UI
        /// callback, so the waits in one sequence must run one after another and never overlap.
        /// </summary>
        protected readonly YieldTrigger trigger;

        protected TutorialPanel tutorialPanel;
        protected BaseDialog baseDialog;

        /// <summary>
        /// Maps each highlighted element to the parent it had before. The map is static, so every
        /// sequence instance shares it, and UnHighlightAll restores elements that any sequence
        /// highlighted.
        /// </summary>
        protected static Dictionary<Transform, Transform> uiLayerIndex = new Dictionary<Transform, Transform>();

        public abstract TutorialCheckpoint Checkpoint { get; }
        public virtual TutorialSetType Set { get { return TutorialSetType.None; } }
        public virtual TutorialCheckpoint SubCheckpoint { get { return TutorialCheckpoint.None; } }
        public virtual bool IsSubCheckpoint { get { return false; } }
        /// <summary>
        /// Reads the handler's flag, which is set while an unfinished checkpoint is being resumed
        /// from saved progress. TutorialSet clears it when the sequence finishes.
        /// </summary>
        public bool IsRecovery { get { return tutorialEventHandler.IsRecoveryCheckpoint; } }

        protected TutorialSequence(ITutorialEventHandler handler)
        {
            tutorialEventHandler = handler;
            trigger = new YieldTrigger();
        }

        public IEnumerator Routine()
        {
            OnStart();

            MonoSingleton<HopeAnalytics>.Instance.Tutorial.LogCheckPointStarted(MonoSingleton<TutorialManager>.Instance.GetActiveTutorialSet());

            yield return OnWaitDialogToDisplayRoutine();
            yield return OnUpdateRoutine();
            // The handler saves the checkpoint and starts the next sequence, so nothing may follow
            // this call.
            tutorialEventHandler.OnSequenceFinished(this);
        }

        protected abstract void OnStart();
        protected virtual IEnumerator OnWaitDialogToDisplayRoutine()
        {
            yield return null;
        }
        protected abstract IEnumerator OnUpdateRoutine();

        protected void SetElementInteractable(GameObject target, bool value)
        {
            // Adds a CanvasGroup if the target has none. Setting interactable to false blocks
            // input on the target and on all its children.
            CanvasGroup canvasGroup = target.GetOrAddComponent<CanvasGroup>();
            canvasGroup.interactable = value;
        }

        protected void HighlightElement(Transform obj, bool displayHightlightEffect = true, HightlighterOption options = null)
        {
            Debug.Assert(tutorialPanel != null, "Create tutorial panel first!");
            Debug.Assert(obj != null, "UI element not found!");
            // The parent is recorded before reparenting, so it can be restored later.
            // Dictionary.Add throws if this element is already highlighted and not yet
            // unhighlighted.
            uiLayerIndex.Add(obj, obj.parent);
            // With worldPositionStays set to true, the element keeps its place on screen while it
            // becomes a child of the panel.
            obj.SetParent(tutorialPanel.transform, true);
            if (displayHightlightEffect)
            {
                tutorialEventHandler.UIHandler.ApplyHighlightEffect(obj, options);
            }
            // As the last sibling, the element draws above the panel's curtain and its other
            // children.
            obj.SetAsLastSibling();
        }

        protected void UnHighlightElement(Transform obj, bool setToFistSibling = true)
        {
            Debug.Assert(tutorialPanel != null, "Create tutorial panel first!");
            Debug.Assert(obj != null, "UI element not found!");
            Debug.Assert(uiLayerIndex.ContainsKey(obj), "Object is not highlighted!");
            // The assert above only logs, so this check keeps a second unhighlight from throwing
            // when the element is not in the map.
            if (uiLayerIndex.ContainsKey(obj))
            {
                obj.parent = uiLayerIndex[obj];
                if (setToFistSibling)
                {
                    // The element goes back as the first sibling, not at its old index, so the
                    // order of children in its old parent can change. Pass false to leave it last.
                    obj.SetAsFirstSibling();
                }
                uiLayerIndex.Remove(obj);
                tutorialEventHandler.UIHandler.DestroyHighlightEffect(obj);
            }
        }

        protected void HideBlackCurtain(bool hide = true)
        {
            Image curtainImage = tutorialPanel.GetComponent<Image>();
            Debug.Assert(curtainImage != null, "Cannot find image in tutorial panel");
            // With hide set to true (the default), the curtain image is disabled; with false, it
            // is enabled again.
            curtainImage.enabled = !hide;
        }
        
        protected void UnHighlightAll()
        {
            Debug.Assert(tutorialPanel != null, "Create tutorial panel first!");
            // Walks every recorded entry. Elements that Unity has destroyed compare equal to null
            // and are skipped, but Clear still removes their entries.
            foreach (var highlight in uiLayerIndex)
            {
                if (highlight.Key != null)
                {
                    highlight.Key.SetParent(highlight.Value, true);
                    highlight.Key.SetAsFirstSibling();
                    tutorialEventHandler.UIHandler.DestroyHighlightEffect(highlight.Key);
                }
            }
            uiLayerIndex.Clear();
        }

        protected T FindElement<T>() where T : MonoBehaviour
        {
            Debug.Assert(tutorialPanel != null, "Create tutorial panel first!");
            Debug.Assert(baseDialog != null, "Create tutorial panel first!");
            // Searches the whole hierarchy of the top dialog and returns the first component of
            // type T it finds, or null when there is none.
            T element = baseDialog.GetComponentInChildren<T>();
            return element;
        }

        protected T CreateTutorialPanel<T>() where T : BaseDialog
        {
            // The panel is always built for the dialog that is on top when this is called. The
            // cast returns null if that dialog is not a T.
            baseDialog = DialogManager.Instance.GetTopDialog();
            Debug.Assert(baseDialog is T, $"Current dialog is not a of type: {typeof(T)}");
            tutorialPanel = tutorialEventHandler.UIHandler.CreateTutorialPanel(baseDialog);
            return baseDialog as T;
        }

        protected IEnumerator DisplayUIInstructionsWithNextButton(TutorialPanel.ArrowPointingDirection pointingDirection, 
                                                                  Transform parentTransform, 
                                                                  Transform highlightTransform, 
                                                                  string title, 
                                                                  string message)
        {
            HighlightElement(parentTransform);
            tutorialPanel.SetArrow(highlightTransform);
            tutorialPanel.ShowInfoPanel(title, message);
            tutorialPanel.SetArrowPointingDirection(pointingDirection);
            tutorialPanel.SetArrowAsLastSibling();
            // Resets the trigger before showing the button, so its callback can finish this wait
            // and nothing older.
            trigger.Reset(float.MaxValue);
            tutorialPanel.ShowNextButton(() =>
            {
                trigger.Finish();
            });
            yield return trigger;
            tutorialPanel.HideInfoPanel();
            tutorialPanel.HideArrow();
            // Removes every highlight in the shared map, not only parentTransform.
            UnHighlightAll();
        }

        protected IEnumerator ShowStorytellingDialog(string story, bool canSkipStory = true)
        {
            trigger.Reset(float.MaxValue);
            HopeDialogHelper.ShowStorytellingDialog(story, canSkipStory, trigger.Finish);
            yield return trigger;
            // Resets the trigger again after the story closes, which leaves it ready for the next
            // wait.
            trigger.Reset(float.MaxValue);
        }

        /// <summary>
        /// Unhighlights a single element and calls Reset on the panel, which stays in use.
        /// CleanUpAll removes all highlights and calls Disable instead.
        /// </summary>
        protected void CleanUp(Transform highlightObject, bool setToFirstSibling = true)
        {
            tutorialPanel.HideInfoPanel();
            tutorialPanel.HideArrow();
            UnHighlightElement(highlightObject, setToFirstSibling);
            tutorialPanel.Reset();
        }

        protected void CleanUpAll()
        {
            tutorialPanel.HideInfoPanel();
            tutorialPanel.HideArrow();
            UnHighlightAll();
            tutorialPanel.Disable();
        }

        protected LayoutGroup SetActiveParentLayoutGroup(Transform childObject, bool isActive)
        {
            // Returns the parent's LayoutGroup, or null if the parent has none. childObject must
            // have a parent.
            LayoutGroup layoutGroup = childObject.parent.gameObject.GetComponent<LayoutGroup>();
            if (layoutGroup != null)
            {
                layoutGroup.enabled = isActive;
            }
            return layoutGroup;
        }
    }
}
