/*
 * Base class for battle states. StateRoutine reports the start to the event handler, runs
 * OnStartRoutine, yields the subclass's OnUpdateRoutine, then reports the end. Each state holds at
 * most one dialog through OpenDialog and CloseDialog. OnFailure marks the state as abortable and
 * reports the failure.
 */
using System;
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public abstract class BattleState
    {
        protected BaseDialog dialog;
        protected readonly BattleSync battleSync;

        readonly IBattleStateEventHandler eventHandler;

        /// <summary>
        /// Reset to false at each start and set to true only by OnFailure; TryAbort passes it to
        /// the callback.
        /// </summary>
        bool canAbort;

        public abstract StateType NextStateType { get; }
        protected abstract StateType StateType { get; }

        public abstract void CleanUp();
        protected abstract IEnumerator OnUpdateRoutine();
        protected abstract void OnStartRoutine();

        protected BattleState(IBattleStateEventHandler handler, BattleSync battleSynchronization)
        {
            eventHandler = handler;
            battleSync = battleSynchronization;
        }

        public virtual void TryAbort(Action<bool> success)
        {
            success.InvokeIfNotNull(canAbort);
        }

        public IEnumerator StateRoutine()
        {
            canAbort = false;
            eventHandler.OnStateStarted(StateType);

            OnStartRoutine();

            yield return OnUpdateRoutine();

            // Reached only when OnUpdateRoutine runs to its end.
            eventHandler.OnStateEnded(StateType);
        }

        protected void OnFailure(FailReason reason, string errorMessage)
        {
            canAbort = true;
            eventHandler.OnStateFailed(StateType, reason, errorMessage);
        }

        protected T OpenDialog<T>() where T : BaseDialog
        {
            // Only one dialog field exists, so a second open without a close would lose the first
            // reference.
            Debug.Assert(dialog == null, "Dialog is already open!");

            dialog = (BaseDialog)MonoSingleton<DialogManager>.Instance.Factory.Create<T>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
            return (T)dialog;
        }

        protected BaseDialog CloseDialog()
        {
            // Returns the dialog it closed, or null if none was open, so callers can wait for it
            // to close.
            var reference = dialog;

            if (dialog != null)
            {
                dialog.Close();
                dialog = null;
            }

            return reference;
        }
    }
}
