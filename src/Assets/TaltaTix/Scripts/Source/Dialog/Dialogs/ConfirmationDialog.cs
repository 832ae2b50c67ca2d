/*
 * Modal yes/no dialog that passes the answer to its callback only after the dialog has finished
 * closing; Back counts as answering no.
 */
using System;

namespace TaltaTix.Dialog
{
    public class ConfirmationDialog : ModalDialog
    {
        Action<bool> callback;
        bool confirmed;

        public void Init(string title, string message, Action<bool> callback)
        {
            Init(title, message);
            this.callback = callback;
        }

        public void OnAnswerYes()
        {
            Confirmed(true);
        }

        public void OnAnswerNo()
        {
            Confirmed(false);
        }

        public override void Back()
        {
            OnAnswerNo();
        }

        void Confirmed(bool confirmResult)
        {
            // Only the first answer given while the dialog is interactable counts. The confirmed
            // flag blocks a second tap during the close transition.
            if (Interactable && !confirmed)
            {
                confirmed = true;
                // The answer is deferred through the close callback, so callers receive it after
                // DialogClosed has been raised and just before the GameObject is destroyed.
                CloseWithCallback(() =>
                {
                    DoCallback(confirmResult);
                });
            }
        }

        void DoCallback(bool value)
        {
            if (callback != null)
            {
                callback(value);
            }
        }
    }
}
