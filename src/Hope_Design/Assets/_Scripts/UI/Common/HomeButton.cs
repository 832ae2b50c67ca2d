/*
 * Home button that first runs an optional validation check. It then closes dialogs from the top
 * down to the main menu, and opens a main menu if no dialog is left.
 */
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class HomeButton : HopeButton
    {
        private Func<bool> validationFunction;

        protected override void Awake()
        {
            base.Awake();
            // Set after base.Awake so it replaces the general-click default.
            SetTargetSound(SoundIDs.Home);
        }

        public void SetValidationFunction(Func<bool> validationFunction)
        {
            this.validationFunction = validationFunction;
        }

        protected override void OnClicked()
        {
            if (validationFunction != null && !validationFunction())
            {
                return;
            }

            BaseDialog dialog = MonoSingleton<DialogManager>.Instance.GetTopDialog();
            BaseDialog firstClosedDialog = null;
            // Stops at the main menu, at a dialog that refuses to close, or when no dialog
            // remains. With Main, Shop and Confirm stacked, Confirm and then Shop are closed, and
            // Main stays on top.
            while (dialog != null && !(dialog is MainMenuDialog) && IsDialogClosingAllowed(dialog))
            {
                if (firstClosedDialog == null)
                {
                    firstClosedDialog = dialog;
                }

                dialog.Close();
                dialog = MonoSingleton<DialogManager>.Instance.GetTopDialog();
            }

            if (firstClosedDialog != null)
            {
                // The page-back sound is tied to the first closed dialog's close event, so it
                // plays once per click.
                firstClosedDialog.DialogClosed += (dialogClosed) =>
                {
                    Singleton<SoundManager>.Instance.Play(SoundIDs.PageBackward.Path);
                };
            }

            if (dialog == null)
            {
                MonoSingleton<DialogManager>.Instance.ShowDialog(MonoSingleton<DialogManager>.Instance.Factory.Create<MainMenuDialog>());
            }
        }

        private bool IsDialogClosingAllowed(BaseDialog dialog)
        {
            IClosingValidatable closingValidatableDialog = dialog as IClosingValidatable;
            // Dialogs without the validation interface can always be closed.
            return closingValidatableDialog == null || closingValidatableDialog.IsCloseAllowed();
        }
    }
}
