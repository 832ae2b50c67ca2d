/*
 * Opens the settings dialog when clicked: the dialog manager's factory builds a NewSettingDialog,
 * and the same manager then shows it.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Settings;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Common
{
    public class SettingsButton : HopeButton
    {
        protected override void OnClicked()
        {
            NewSettingDialog settingDialog = DialogManager.Instance.Factory.Create<NewSettingDialog>();
            DialogManager.Instance.ShowDialog(settingDialog);
        }
    }
}
