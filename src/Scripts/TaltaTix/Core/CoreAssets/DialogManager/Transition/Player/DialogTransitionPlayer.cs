/*
 * Base for players that run a batch of dialog transitions on DialogManager's coroutines.
 * PlayDialogTransition handles one dialog: it raises TransitionStarted, runs the dialog's
 * DialogTransition Show or Hide coroutine if it has one, then raises TransitionEnded. Init must be
 * called before any coroutine is started, because StartCoroutine uses the stored DialogManager.
 * StartCoroutines and PlayDialogTransitions start a group of coroutines together and yield one
 * coroutine that waits for all of them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using UnityEngine;
using DialogEventHandler = TaltaTix.Dialog.DialogManager.DialogEventHandler;

namespace TaltaTix.Dialog.Transition.Players
{
    public abstract class DialogTransitionPlayer
    {
        public event DialogEventHandler TransitionStarted;
        public event DialogEventHandler TransitionEnded;

        private DialogManager dialogManager;

        public void Init(DialogManager dialogManager)
        {
            this.dialogManager = dialogManager;
        }

        /// <summary>
        /// If an implementation never raises a dialog's start or end, DialogTransitionManager
        /// forces both when its last running batch ends.
        /// </summary>
        public abstract IEnumerator PlayTransition(IEnumerable<BaseDialog> showingDialogs, IEnumerable<BaseDialog> hidingDialogs);

        protected IEnumerator PlayDialogTransition(BaseDialog dialog, bool visible)
        {
            StartTransition(dialog);
            if (dialog.Transition != null)
            {
                // Init runs on every play, so the transition component refers to the dialog being
                // played.
                dialog.Transition.Init(dialog);
                if (visible)
                {
                    yield return StartCoroutine(dialog.Transition.Show());
                }
                else
                {
                    yield return StartCoroutine(dialog.Transition.Hide());
                }
            }
            else
            {
                // A dialog without a Transition still waits one frame, so its end comes in a later
                // frame than its start.
                yield return null;
            }
            EndTransition(dialog);
        }

        protected IEnumerator PlayDialogTransitions(IEnumerable<BaseDialog> dialogs)
        {
            var routines = new List<Coroutine>();
            foreach (var transitionDialog in dialogs)
            {
                // The direction comes from the dialog's current IsVisible. All routines start at
                // once and run in parallel.
                var routine = StartCoroutine(PlayDialogTransition(transitionDialog, transitionDialog.IsVisible));
                routines.Add(routine);
            }
            yield return StartCoroutine(WaitCoroutines(routines));
        }

        protected void StartTransition(BaseDialog dialog)
        {
            if (TransitionStarted != null)
            {
                TransitionStarted(dialog);
            }
        }

        protected void EndTransition(BaseDialog dialog)
        {
            if (TransitionEnded != null)
            {
                TransitionEnded(dialog);
            }
        }

        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return dialogManager.StartCoroutine(routine);
        }

        /// <summary>
        /// Starts every routine immediately and returns a coroutine that finishes once all of them
        /// have finished.
        /// </summary>
        protected Coroutine StartCoroutines(params IEnumerator[] routines)
        {
            var coroutines = new List<Coroutine>();
            foreach (var routine in routines)
            {
                coroutines.Add(StartCoroutine(routine));
            }
            return StartCoroutine(WaitCoroutines(coroutines));
        }

        private IEnumerator WaitCoroutines(IEnumerable<Coroutine> routines)
        {
            // All routines were started before this runs, so yielding them one after another waits
            // until every one has finished, not for the sum of their lengths. An empty group still
            // waits one frame.
            if (routines.Count() > 0)
            {
                foreach (var routine in routines)
                {
                    yield return routine;
                }
            }
            else
            {
                yield return null;
            }
        }
    }
}
