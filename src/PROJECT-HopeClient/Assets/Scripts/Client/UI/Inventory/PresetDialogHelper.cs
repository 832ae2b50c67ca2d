/*
 * Static helpers for preset message dialogs. The save-failed dialog is guarded by a static flag so
 * that repeated failures open only one dialog at a time; the flag clears when that dialog's close
 * callback runs or when Reset is called.
 */
using System;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Inventory
{
    public static class PresetDialogHelper
    {
        private static bool saveFailedShowing = false;

        /// <summary>
        /// Clears the guard so the next save failure shows a dialog even if the close callback
        /// never ran.
        /// </summary>
        public static void Reset()
        {
            saveFailedShowing = false;
        }
        
        public static void ShowSaveFailedDialog()
        {
            if (saveFailedShowing)
                return;
            
            var title = "preset/save-failed/title".Get();
            var description = "preset/save-failed/description".Get();

            // The close callback reopens the guard, so a later failure can show the dialog again.
            HopeDialogHelper.ShowMessage(title, description, () => { saveFailedShowing = false; });

            saveFailedShowing = true;
        }

        /// <summary>
        /// Not guarded: each call opens its own dialog, and the optional callback is passed through
        /// unchanged.
        /// </summary>
        public static void ShowValidationFailedDialog(Action callback = null)
        {
            var title = "preset/invalid/title".Get();
            var description = "preset/invalid/description".Get();

            HopeDialogHelper.ShowMessage(title, description, callback);
        }
    }
}
