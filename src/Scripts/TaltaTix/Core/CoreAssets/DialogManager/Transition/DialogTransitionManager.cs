/*
 * Plays the visibility batches that DialogManager raises through DialogTransition, tracking each
 * dialog through a waiting set and then an in-transition set. PlayTransition counts running
 * batches, so IsTransitionRunning is true while any batch plays. It hands the batch to the current
 * DialogTransitionPlayer and relays the player's per-dialog start and end events. When the last
 * running batch ends, dialogs the player never started or ended are forced through both steps.
 * After every batch, DialogManager.UpdateActiveState runs unless the game is restarting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog.Transition.Players;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Dialog.Transition
{
    public class DialogTransitionManager
    {
        /// <summary>
        /// Raised per dialog after dialog.OnTransitionEnd; DialogManager listens to settle opening
        /// and closing dialogs.
        /// </summary>
        public event DialogManager.DialogEventHandler TransitionEnded;

        public bool IsTransitionRunning
        {
            get
            {
                // True while any PlayTransition coroutine is between its increment and decrement.
                return coroutineCount > 0;
            }
        }

        public DialogTransitionPlayer TransitionPlayer { get; private set; }

        private readonly DialogManager dialogManager;
        private readonly HashSet<BaseDialog> showingDialogs;
        private readonly HashSet<BaseDialog> hidingDialogs;
        private readonly HashSet<BaseDialog> transitionDialogs;

        private int coroutineCount = 0;

        public DialogTransitionManager(DialogManager dialogManager)
        {
            this.dialogManager = dialogManager;
            this.dialogManager.DialogTransition += this.OnDialogTransition;
            this.showingDialogs = new HashSet<BaseDialog>();
            this.hidingDialogs = new HashSet<BaseDialog>();
            this.transitionDialogs = new HashSet<BaseDialog>();
            SetPlayer(new DefaultDialogTransitionPlayer());
        }

        /// <summary>
        /// Moves the start and end subscriptions from the old player to the new one, so events from
        /// a replaced player are no longer handled. Init gives the player the DialogManager it
        /// starts coroutines on. The assert expects no batch to be playing.
        /// </summary>
        public void SetPlayer(DialogTransitionPlayer transitionPlayer)
        {
            Debug.AssertFormat(coroutineCount == 0, "Set DialogTransitionPlayer while transition is playing not allowed, coroutineCount: {0}", coroutineCount);
            if (TransitionPlayer != null)
            {
                TransitionPlayer.TransitionStarted -= OnTransitionStarted;
                TransitionPlayer.TransitionEnded -= OnTransitionEnded;
            }
            TransitionPlayer = transitionPlayer;
            TransitionPlayer.Init(this.dialogManager);
            TransitionPlayer.TransitionStarted += OnTransitionStarted;
            TransitionPlayer.TransitionEnded += OnTransitionEnded;
        }

        private void OnDialogTransition(IEnumerable<BaseDialog> showingDialogs, IEnumerable<BaseDialog> hidingDialogs)
        {
            StartCoroutine(PlayTransition(showingDialogs, hidingDialogs));
        }

        private IEnumerator PlayTransition(IEnumerable<BaseDialog> showingDialogs, IEnumerable<BaseDialog> hidingDialogs)
        {
            // Unity runs a new coroutine up to its first yield at once, so IsTransitionRunning
            // turns true in the same frame the batch is raised.
            coroutineCount++;
            // Dialogs are sorted by their current IsVisible, not by the list they came in, into
            // the waiting sets where OnTransitionStarted expects them.
            AddWaitingDialogs(showingDialogs);
            AddWaitingDialogs(hidingDialogs);
            yield return StartCoroutine(TransitionPlayer.PlayTransition(showingDialogs, hidingDialogs));
            // Only the last running batch sweeps up stragglers, so dialogs in the shared sets that
            // belong to still-playing batches are not forced through early.
            if (coroutineCount == 1)
            {
                ValidateTransitions();
            }
            if (!GameRestart.IsRestarting)
            {
                dialogManager.UpdateActiveState();
            }
            // Decremented last, so IsTransitionRunning stays true while UpdateActiveState runs.
            coroutineCount--;
        }

        private void AddWaitingDialogs(IEnumerable<BaseDialog> dialogs)
        {
            if (dialogs != null)
            {
                foreach (var dialog in dialogs)
                {
                    if (dialog.IsVisible)
                    {
                        this.showingDialogs.Add(dialog);
                    }
                    else
                    {
                        this.hidingDialogs.Add(dialog);
                    }
                }
            }
        }

        private void ValidateTransitions()
        {
            ValidateTransitionStarting(this.showingDialogs);
            ValidateTransitionStarting(this.hidingDialogs);
            ValidateTransitionEnding();
        }

        private void ValidateTransitionStarting(HashSet<BaseDialog> remainingDialogs)
        {
            if (remainingDialogs.Count > 0)
            {
                // Iterates a copy because OnTransitionStarted removes from the set being walked.
                BaseDialog[] copy = remainingDialogs.ToArray();
                foreach (BaseDialog dialog in copy)
                {
                    OnTransitionStarted(dialog);
                }
            }
        }

        private void ValidateTransitionEnding()
        {
            // Ends every dialog started but not ended, including those just started by
            // ValidateTransitionStarting.
            if (transitionDialogs.Count > 0)
            {
                BaseDialog[] copy = transitionDialogs.ToArray();
                foreach (BaseDialog dialog in copy)
                {
                    OnTransitionEnded(dialog);
                }
            }
        }

        private void OnTransitionStarted(BaseDialog dialog)
        {
            Debug.AssertFormat(showingDialogs.Contains(dialog) || hidingDialogs.Contains(dialog) , "Dialog is not in waiting list, dialog type: {0}", dialog.GetType().Name);
            // Membership in showingDialogs decides the direction, so any dialog not found there is
            // started as hiding.
            bool isVisible = showingDialogs.Contains(dialog);
            if (isVisible)
            {
                showingDialogs.Remove(dialog);
            }
            else
            {
                hidingDialogs.Remove(dialog);
            }
            transitionDialogs.Add(dialog);
            dialog.OnTransitionStart(isVisible);
        }

        private void OnTransitionEnded(BaseDialog dialog)
        {
            Debug.AssertFormat(transitionDialogs.Contains(dialog), "Dialog is not in transition, dialog type: {0}", dialog.GetType().Name);
            // Removes the dialog, lets it finish, then notifies DialogManager, which may raise
            // DialogOpened or DialogClosed from here.
            transitionDialogs.Remove(dialog);
            dialog.OnTransitionEnd();
            if (TransitionEnded != null)
            {
                TransitionEnded(dialog);
            }
        }

        private Coroutine StartCoroutine(IEnumerator routine)
        {
            // This class is not a MonoBehaviour, so its coroutines run on DialogManager and stop
            // if that object is disabled or destroyed.
            return dialogManager.StartCoroutine(routine);
        }
    }
}
