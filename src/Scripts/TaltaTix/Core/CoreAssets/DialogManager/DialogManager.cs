/*
 * Singleton that keeps open dialogs in two stacks, one for modal and one for normal dialogs; the
 * First node of each linked list is the top. ShowDialog parents a dialog under the container,
 * subscribes to its closing and visibility events and pushes it. Visibility changes are gathered
 * into showing and hiding sets, and once no transition runs, Update hands those sets to the
 * DialogTransition event, which DialogTransitionManager plays. When a played transition ends, a
 * dialog still marked as opening or closing raises DialogOpened or DialogClosed. Modals rank above
 * normal dialogs for top lookup, Back and hiding.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using TaltaTix.Log;
using TaltaTix.Dialog.Transition;
using TaltaTix.Utilities;
using DialogEventHandler = TaltaTix.Dialog.DialogManager.DialogEventHandler;
using DialogTransitionHandler = TaltaTix.Dialog.DialogManager.DialogTransitionHandler;

namespace TaltaTix.Dialog
{
    public class DialogManager : MonoSingleton<DialogManager>
    {
        public delegate void DialogEventHandler(BaseDialog dialog);
        public delegate void DialogTransitionHandler(IEnumerable<BaseDialog> showingDialogs, IEnumerable<BaseDialog> hidingDialogs);
        /// <summary>
        /// Raised from Update with the dialogs whose visibility changed since the last raise;
        /// DialogTransitionManager subscribes in its constructor and plays the batch.
        /// </summary>
        public event DialogTransitionHandler DialogTransition;
        /// <summary>
        /// Raised when the transition of a dialog that AddDialog marked as opening ends.
        /// </summary>
        public event DialogEventHandler DialogOpened;
        /// <summary>
        /// Raised when the transition of a fully opened dialog that was then closed ends, or when
        /// UpdateActiveState finishes it because no transition is queued for it.
        /// </summary>
        public event DialogEventHandler DialogClosed;

        public static bool IsTransitionRunning
        {
            get
            {
                // HasInstance is checked first, so Instance is only read when one exists and
                // callers can poll this at any time.
                return HasInstance && Instance.TransitionManager.IsTransitionRunning;
            }
        }

        /// <summary>
        /// Serialized source that Awake copies. Code should use Factory, the instantiated copy
        /// parented under this object, not this field.
        /// </summary>
        [SerializeField] private DialogFactory dialogFactory;
        [SerializeField] private Transform dialogContainer;
        /// <summary>
        /// Normal-layer stack. AddFirst pushes, so First is the top dialog and Last the bottom one.
        /// </summary>
        private LinkedList<BaseDialog> dialogList = new LinkedList<BaseDialog>();
        /// <summary>
        /// Modal-layer stack with the same ordering; lookups from the top check it before the
        /// normal stack.
        /// </summary>
        private LinkedList<ModalDialog> modalList = new LinkedList<ModalDialog>();
        /// <summary>
        /// Dialogs pushed by AddDialog whose opening has not yet been settled by an ended
        /// transition; OnTransitionEnded removes them and raises DialogOpened.
        /// </summary>
        private HashSet<BaseDialog> openDialogs = new HashSet<BaseDialog>();
        /// <summary>
        /// Dialogs that had finished opening and were then closed, awaiting the end of their hide;
        /// OnTransitionEnded removes them and raises DialogClosed.
        /// </summary>
        private HashSet<BaseDialog> closeDialogs = new HashSet<BaseDialog>();
        /// <summary>
        /// Net visibility changes since the last DialogTransition raise. A show cancels a pending
        /// hide and a hide cancels a pending show, so a dialog that flips twice before Update ends
        /// up in neither set.
        /// </summary>
        private HashSet<BaseDialog> showingDialogs = new HashSet<BaseDialog>();
        private HashSet<BaseDialog> hidingDialogs = new HashSet<BaseDialog>();
        public DialogFactory Factory { get; private set; }
        public DialogTransitionManager TransitionManager { get; private set; }
        public Transform DialogContainer { get { return this.dialogContainer; } }

        public override void Awake()
        {
            base.Awake();
            // The copy is parented under this object, and the container falls back to this
            // transform when none is assigned.
            Factory = Instantiate(dialogFactory, gameObject.transform);
            if (dialogContainer == null)
            {
                dialogContainer = transform;
            }
            // Must be created here, because Update and the static IsTransitionRunning read
            // TransitionManager. The constructor subscribes it to DialogTransition, and the next
            // line wires the way back, from ended transitions to the open and close bookkeeping.
            TransitionManager = new DialogTransitionManager(this);
            TransitionManager.TransitionEnded += OnTransitionEnded;
            ValriVex.SetColor(LogChannel.Dialog, Color.blue);
        }

        public void ShowDialog(BaseDialog dialog)
        {
            // A HideOther dialog first hides the existing dialogs from the top down. With
            // updateAll false, this stops after the first HideOther dialog it meets, and a
            // HideOther modal keeps the normal stack from being touched at all.
            if (dialog.HideOther)
            {
                UpdateDialogsVisibility(false, false);
            }
            // Must run before AddDialog. SetDialogParent places a new normal dialog relative to
            // dialogList.First(), which must still be the previous top.
            SetDialogParent(dialog);
            // Both handlers are removed again in CloseDialog.
            dialog.DialogClosing += CloseDialog;
            dialog.VisibilityChanged += OnDialogVisibilityChanged;
            AddDialog(dialog);
        }

        private void MarkOpening(BaseDialog dialog)
        {
            // Reopening a dialog whose close has not yet settled trips the assert. It is still
            // moved into openDialogs.
            bool removed = this.closeDialogs.Remove(dialog);
            Debug.Assert(!removed, "Attemp to open same dialog when it closing should not happen.");
            this.openDialogs.Add(dialog);
        }

        //if dialog is not current opened it will marked as 'closed'
        private bool MarkClosing(BaseDialog dialog)
        {
            // Returns true when the dialog had finished opening and is now queued in closeDialogs.
            // Returns false when it was still opening; it is then only dropped from openDialogs,
            // and neither DialogOpened nor DialogClosed will fire for it.
            bool removed = this.openDialogs.Remove(dialog);
            if (!removed)
            {
                this.closeDialogs.Add(dialog);
            }
            return !removed;
        }

        private void OnDialogVisibilityChanged(BaseDialog dialog)
        {
            // Example: visible, then hidden, then visible before Update. The hide adds the dialog
            // to hidingDialogs, the show removes it, and no transition is played for it.
            if (dialog.IsVisible)
            {
                bool removed = hidingDialogs.Remove(dialog);
                if (!removed)
                {
                    this.showingDialogs.Add(dialog);
                }
            }
            else
            {
                bool removed = showingDialogs.Remove(dialog);
                if (!removed)
                {
                    this.hidingDialogs.Add(dialog);
                }
            }
        }

        private void Update()
        {
            bool transitionAO = IsTransitionRunning;

            // Changes gathered during a running transition wait here and are played afterwards as
            // one batch.
            if (transitionAO)
                return;

            bool dialogTransited = showingDialogs.Count > 0 || hidingDialogs.Count > 0;

            if (dialogTransited)
            {
                RaiseDialogTransitionEvent();
            }
        }

        private void RaiseDialogTransitionEvent()
        {
            // Recomputes visibility over both full stacks, then copies and clears the sets, so
            // later changes start a new batch.
            UpdateDialogsVisibility(true, true);
            var showing = this.showingDialogs.ToArray();
            var hiding = this.hidingDialogs.ToArray();
            this.showingDialogs.Clear();
            this.hidingDialogs.Clear();
            // The sets are already cleared, so with no subscriber the batch is dropped, not
            // replayed.
            if (DialogTransition == null)
            {
                return;
            }
            DialogTransition(showing, hiding);
        }

        private void OnTransitionEnded(BaseDialog dialog)
        {
            // Called once per dialog whose transition ended. A dialog in neither openDialogs nor
            // closeDialogs, such as one only hidden under another, raises no event.
            Debug.AssertFormat(!showingDialogs.Contains(dialog) && !hidingDialogs.Contains(dialog), "Dialog visibility changed during transition should not happen, dialog: {0}", dialog.GetType().Name);
            if (openDialogs.Contains(dialog))
            {
                Debug.AssertFormat(dialog.IsVisible, "Opened dialog is not logically visible, this should not happen, dialog type: {0}", dialog.GetType().Name);
                openDialogs.Remove(dialog);
                if (DialogOpened == null)
                {
                    return;
                }
                DialogOpened(dialog);
            }
            else if (closeDialogs.Contains(dialog))
            {
                Debug.AssertFormat(!dialog.IsVisible, "Closed dialog is logically visible, this should not happen, dialog type: {0}", dialog.GetType().Name);
                Debug.AssertFormat(dialog.IsClosing, "Closed dialog isClosing state mismatch, this should not happen, dialog type: {0}", dialog.GetType().Name);
                closeDialogs.Remove(dialog);
                if (DialogClosed == null)
                {
                    return;
                }
                DialogClosed(dialog);
            }
        }

        public BaseDialog GetTopDialog()
        {
            // Any modal outranks every normal dialog; returns null when both stacks are empty.
            if (modalList.Count > 0)
            {
                return modalList.First();
            }
            else if (dialogList.Count > 0)
            {
                return dialogList.First();
            }
            return null;
        }

        public BaseDialog GetDialogByTag(string tag, bool topDown = true)
        {
            BaseDialog dialog = null;

            Func<string, bool, BaseDialog> firstQuery = GetModalDialogByTag;
            Func<string, bool, BaseDialog> secondQuery = GetNormalDialogByTag;

            // Bottom-up mirrors the order: normal stack from its bottom first, then modal stack
            // from its bottom. The first match wins, or the result is null.
            if (!topDown)
            {
                firstQuery = GetNormalDialogByTag;
                secondQuery = GetModalDialogByTag;
            }

            dialog = firstQuery(tag, topDown);
            if (dialog == null)
                dialog = secondQuery(tag, topDown);

            return dialog;
        }

        public T GetDialogByType<T>(bool topDown = true) where T : BaseDialog
        {
            return GetDialogByType(typeof(T), topDown) as T;
        }

        public BaseDialog GetDialogByType(Type type, bool topDown = true)
        {
            BaseDialog dialog = null;
            // The stack is chosen from the requested type. A ModalDialog subclass searches only
            // modals; any other type, including ModalDialog and BaseDialog themselves, searches
            // only normal dialogs. Exact type and subclasses both match.
            if (type.IsSubclassOf(typeof(ModalDialog)))
            {
                dialog = GetDialog(this.modalList, topDown, (ModalDialog d) => IsTypeMatched(d, type));
            }
            else
            {
                dialog = GetDialog(this.dialogList, topDown, (BaseDialog d) => IsTypeMatched(d, type));
            }
            return dialog;
        }

        public void Back()
        {
            // With any modal open, the back action goes to the top modal; empty stacks do nothing.
            var dialog = this.GetTopDialog();
            if (dialog != null)
            {
                dialog.Back();
            }
        }

        public void MoveToTop(BaseDialog dialog)
        {
            // Moves the dialog only within its own stack, so a normal dialog moved to the top
            // still ranks below every modal. Visibility and interactable state are then
            // recomputed.
            if (dialog.GetDialogLayer == DialogLayer.Modal)
            {
                MoveToFirst(dialog as ModalDialog, modalList);
            }
            else
            {
                MoveToFirst(dialog, dialogList);
            }
            UpdateDialogsVisibility(true, true);
            RefreshInteractable();
        }

        public void CloseAllByTag(string tag)
        {
            CloseAll(null, d => d.HasTag(tag));
        }

        public void CloseAll(BaseDialog bottomDialog = null, Predicate<BaseDialog> predicate = null)
        {
            // Snapshot of modals then normals, each top to bottom, so Close calls that change the
            // stacks don't disturb the loop.
            var dialogs = this.modalList.Cast<BaseDialog>().Concat(this.dialogList).ToArray();
            var count = dialogs.Length;
            var reachEnd = false;
            for (int i = 0; i < count && !reachEnd; i++)
            {
                BaseDialog dialog = dialogs[i];
                // The loop stops after bottomDialog is handled, and bottomDialog is itself closed
                // if it passes the predicate. Example: modals [M1], normals [N1, N2, N3],
                // bottomDialog N2: M1, N1 and N2 close, and N3 stays.
                reachEnd = dialog == bottomDialog;
                if (predicate == null || predicate(dialog))
                {
                    dialog.Close();
                }
            }
            // With no limit and no filter, expects every Close call to have removed its dialog
            // from both stacks by now.
            Debug.Assert(bottomDialog != null || predicate != null || modalList.Count + dialogList.Count == 0, "StackCount is not equal 0");
        }

        /// <summary>
        /// Called by DialogTransitionManager after each played batch. Dialogs still queued for
        /// another transition are skipped.
        /// </summary>
        public void UpdateActiveState()
        {
            foreach (var modal in modalList)
            {
                if (!IsPendingTransition(modal))
                {
                    modal.UpdateActiveState();
                }
            }
            foreach (var dialog in dialogList)
            {
                if (!IsPendingTransition(dialog))
                {
                    dialog.UpdateActiveState();
                }
            }
            // Iterates a copy because OnTransitionEnded removes from closeDialogs. Closing dialogs
            // with no queued transition are finished here, which raises DialogClosed.
            foreach (var dialog in closeDialogs.ToArray())
            {
                if (!IsPendingTransition(dialog))
                {
                    dialog.OnTransitionEnd();
                    OnTransitionEnded(dialog);
                }
            }
        }

        private bool IsPendingTransition(BaseDialog dialog)
        {
            return showingDialogs.Contains(dialog) || hidingDialogs.Contains(dialog);
        }

        private BaseDialog GetModalDialogByTag(string tag, bool topDown = true)
        {
            return GetDialog(this.modalList, topDown, (d) => d.HasTag(tag));
        }

        private BaseDialog GetNormalDialogByTag(string tag, bool topDown = true)
        {
            return GetDialog(this.dialogList, topDown, (d) => d.HasTag(tag));
        }

        /// <summary>
        /// Walks from First (top) or Last (bottom) and stops at the end or at a null value. A null
        /// predicate returns the first dialog reached.
        /// </summary>
        private BaseDialog GetDialog<T>(LinkedList<T> list, bool topDown = true, Predicate<T> predicate = null) where T : BaseDialog
        {
            BaseDialog dialog = null;
            if (list.Count > 0)
            {
                var node = topDown ? list.First : list.Last;
                while (node != null && node.Value != null)
                {
                    if (predicate == null || predicate(node.Value))
                    {
                        dialog = node.Value;
                        break;
                    }
                    node = topDown ? node.Next : node.Previous;
                }
            }
            return dialog;
        }

        private bool IsTypeMatched(BaseDialog dialog, Type type)
        {
            Type dialogClassType = dialog.GetType();
            // Exact type or any subclass, so typeof(BaseDialog) matches every dialog.
            return dialogClassType == type || dialogClassType.IsSubclassOf(type);
        }

        /// <summary>
        /// Walks modals then normals from the top, and every dialog below the first HideOther
        /// dialog met is set invisible. Example with topMostVisible true: modals [M1 HideOther],
        /// normals [N1, N2]. M1 is visible; N1 and N2 are hidden only when updateAll is true,
        /// because otherwise the normal stack is skipped.
        /// </summary>
        private void UpdateDialogsVisibility(bool topMostVisible, bool updateAll)
        {
            var isVisible = topMostVisible;
            var isHidden = false;
            isHidden = SetDialogsVisibility(this.modalList, isVisible, updateAll);
            if (updateAll || !isHidden)
            {
                if (isHidden)
                {
                    isVisible = false;
                }
                SetDialogsVisibility(this.dialogList, isVisible, updateAll);
            }
        }

        /// <summary>
        /// Calls SetVisible only on actual changes. Returns whether a HideOther dialog was met, so
        /// the caller hides the next stack too.
        /// </summary>
        private bool SetDialogsVisibility<T>(IEnumerable<T> dialogs, bool isVisible, bool updateAll) where T : BaseDialog
        {
            bool isHidden = false;
            foreach (var dialog in dialogs)
            {
                bool isChanged = dialog.IsVisible != isVisible;
                if (isChanged)
                {
                    dialog.SetVisible(isVisible);
                }
                if (dialog.HideOther)
                {
                    isHidden = true;
                    isVisible = false;
                    if (!updateAll)
                    {
                        break;
                    }
                }
            }
            return isHidden;
        }

        /// <summary>
        /// Handler for a dialog's DialogClosing: hides and removes it, then drops both handlers
        /// added in ShowDialog.
        /// </summary>
        private void CloseDialog(BaseDialog dialog)
        {
            dialog.SetVisible(false);
            RemoveDialog(dialog);
            dialog.DialogClosing -= CloseDialog;
            dialog.VisibilityChanged -= OnDialogVisibilityChanged;
            // A closed HideOther dialog re-shows the dialogs below it from the top down, up to and
            // including the next HideOther dialog.
            if (dialog.HideOther)
            {
                UpdateDialogsVisibility(true, false);
            }
            RefreshInteractable();
        }

        private BaseDialog RemoveDialog(BaseDialog dialog)
        {
            // A dialog closed before its opening settled is destroyed at once if no transition is
            // queued for it. A fully opened one stays alive in closeDialogs for its hide.
            if (!MarkClosing(dialog))
            {
                if (!IsPendingTransition(dialog))
                {
                    Destroy(dialog.gameObject);
                }
                else
                {
                    Debug.LogAssertion(string.Format("Never opened dialog should not be in any transition : {0}", dialog.GetType().Name));
                }
            }
            // Returns the dialog removed from its stack, or null if it was in neither stack.
            ModalDialog modal = dialog as ModalDialog;
            if (modalList.Count > 0 && modal != null && modalList.Contains(modal))
            {
                modalList.Remove(modal);
                return modal;
            }
            else if (dialogList.Count > 0 && dialogList.Contains(dialog))
            {
                dialogList.Remove(dialog);
                return dialog;
            }
            return null;
        }

        private void AddDialog(BaseDialog dialog)
        {
            // Pushes onto the stack for its layer. A modal always starts visible; a normal dialog
            // starts hidden while any modal has HideOther.
            switch (dialog.GetDialogLayer)
            {
                case DialogLayer.Normal:
                    dialogList.AddFirst(dialog);
                    break;
                case DialogLayer.Modal:
                    modalList.AddFirst(dialog as ModalDialog);
                    break;
            }
            bool isVisible = dialog.GetDialogLayer == DialogLayer.Modal || !IsAnyModalSetHide();
            dialog.SetVisible(isVisible);
            MarkOpening(dialog);
            RefreshInteractable();
        }

        private void RefreshInteractable()
        {
            // Every dialog in both stacks recomputes its interactable state after the stack
            // changes.
            foreach (var modal in this.modalList)
            {
                modal.RefreshInteractable();
            }
            foreach (var dialog in this.dialogList)
            {
                dialog.RefreshInteractable();
            }
        }

        private bool IsAnyModalSetHide()
        {
            foreach (var modalDialog in modalList)
            {
                if (modalDialog.HideOther)
                    return true;

            }
            return false;
        }

        private void SetDialogParent(BaseDialog dialog)
        {
            // worldPositionStays is false, so the dialog keeps its local layout under the
            // container and is appended as the last sibling.
            dialog.gameObject.transform.SetParent(dialogContainer, false);
            //Normal dialog should stay below all modal dialogs
            if (dialog.GetDialogLayer == DialogLayer.Normal)
            {
                if (modalList.Count > 0)
                {
                    // The new normal dialog goes right after the current top normal dialog, or to
                    // index 0 if there is none, so modals stay later in the hierarchy. Example:
                    // [N1 at 0, M1 at 1] plus N2 gives index 1, so [N1, N2, M1].
                    var previousModalDialogLastSiblingIndex = dialogList.Count == 0 ? -1 : dialogList.First().gameObject.transform.GetSiblingIndex();
                    dialog.gameObject.transform.SetSiblingIndex(previousModalDialogLastSiblingIndex + 1);
                }
            }
        }

        /// <summary>
        /// Gives the dialog the sibling index of the current top of its stack, which moves it into
        /// the top's drawing slot, then relinks it as First.
        /// </summary>
        private void MoveToFirst<T>(T dialog, LinkedList<T> dialogList) where T : BaseDialog
        {
            Debug.Assert(dialogList.Contains(dialog), "Dialog is not in list");
            int firstSiblingIndex = dialogList.First().transform.GetSiblingIndex();
            dialog.transform.SetSiblingIndex(firstSiblingIndex);
            dialogList.Remove(dialog);
            dialogList.AddFirst(dialog);
        }
    }
}
