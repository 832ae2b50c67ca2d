/*
 * Shortcuts that build a message or confirmation dialog through the DialogManager's factory, set
 * its title, text and callback, show it, and return it so the caller can keep a reference.
 */
using System;

using TaltaTix.Utilities;

namespace TaltaTix.Dialog
{
    public static class DialogHelper
    {
        public static MessageDialog ShowMessage(string title, string message, Action callback)
        {
            MessageDialog dialog = TaltaTix.Utilities.MonoSingleton<DialogManager>.Instance.Factory.Create<MessageDialog>();
            // Init runs before ShowDialog, so the content is in place before any transition or
            // visibility change begins.
            dialog.Init(title, message, callback);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
            return dialog;
        }

        public static ConfirmationDialog ShowConfirmation(string title, string message, Action<bool> callback)
        {
            ConfirmationDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ConfirmationDialog>();
            dialog.Init(title, message, callback);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
            return dialog;
        }
    }
}
