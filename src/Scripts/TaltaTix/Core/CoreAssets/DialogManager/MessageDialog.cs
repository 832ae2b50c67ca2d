/*
 * Modal message box with an optional OK callback. Init fills the title and message and stores the
 * callback; OnAnswerOk and Back close the dialog through CloseWithCallback, but only while it is
 * interactable.
 */
using UnityEngine;
using System;

namespace TaltaTix.Dialog
{
    public class MessageDialog : ModalDialog
    {
        private Action callback;
        public MessageDialog()
        {
        }
        public void Init(string title, string message, Action callback)
        {
            Init(title, message);
            this.callback = callback;
        }

        public void OnAnswerOk()
        {
            if (this.Interactable)
            {
                CloseWithCallback(callback);
            }
        }

        public override void Back()
        {
            OnAnswerOk();
        }
    }
}
