/*
 * Coroutine yield instructions that suspend a coroutine until a dialog reaches a state known to
 * DialogManager. Unity polls keepWaiting each frame and resumes the coroutine once it returns
 * false. Every concrete instruction here also keeps waiting while any dialog transition runs.
 */
using System;
using UnityEngine;
using TaltaTix.Utilities;

namespace TaltaTix.Dialog
{
    public abstract class BaseDialogYieldInstruction : CustomYieldInstruction
    {
        protected BaseDialog Dialog { get; private set; }

        public BaseDialogYieldInstruction(BaseDialog dialog)
        {
            SetDialog(dialog);
        }

        protected void SetDialog(BaseDialog dialog)
        {
            this.Dialog = dialog;
        }
    }

    public class WaitDialogOpened : BaseDialogYieldInstruction
    {
        private readonly Type dialogType = null;

        public WaitDialogOpened(BaseDialog dialog) : base(dialog)
        {
        }

        /// <summary>
        /// The dialog is resolved lazily by a top-down type lookup on each poll until a match
        /// appears, so the instruction can be created before the dialog is shown.
        /// </summary>
        public WaitDialogOpened(Type type) : base(null)
        {
            this.dialogType = type;
        }

        public override bool keepWaiting
        {
            get
            {
                if (this.Dialog == null && dialogType != null)
                {
                    SetDialog(DialogManager.Instance.GetDialogByType(this.dialogType));
                }
                // IsOpened is read from the dialog itself. Waiting continues until it is set and
                // no transition runs.
                return this.Dialog == null || !this.Dialog.IsOpened || DialogManager.IsTransitionRunning;
            }
        }
    }

    public class WaitDialogClosed : BaseDialogYieldInstruction
    {
        public WaitDialogClosed(BaseDialog dialog) : base(dialog)
        {
        }

        public override bool keepWaiting
        {
            get
            {
                // Uses Unity's overloaded null check: once the dialog's GameObject is destroyed,
                // Dialog compares equal to null, and the wait ends when no transition runs.
                return this.Dialog != null || DialogManager.IsTransitionRunning;
            }
        }
    }

    public class ShowAndWaitDialogOpened : WaitDialogOpened
    {
        public ShowAndWaitDialogOpened(BaseDialog dialog) : base(dialog)
        {
            // Showing happens in the constructor, so creating the instruction shows the dialog,
            // and yielding it waits for the open.
            DialogManager.Instance.ShowDialog(dialog);
        }
    }

    public class WaitAllDialogTransitionEnded : CustomYieldInstruction
    {
        private bool transitionStarted;
        public WaitAllDialogTransitionEnded()
        {
        }

        public override bool keepWaiting
        {
            get
            {
                var isTransitionRunning = DialogManager.IsTransitionRunning;
                if (isTransitionRunning)
                {
                    transitionStarted = true;
                }
                // Waits for the next transition to start and then to end. Until one starts, it
                // keeps waiting even if nothing is playing.
                return !transitionStarted || isTransitionRunning;
            }
        }
    }
}
