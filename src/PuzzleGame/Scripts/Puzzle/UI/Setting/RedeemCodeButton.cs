/*
 * A button that runs the base click handling and then creates a RedeemCodeDialog through the
 * dialog manager's factory and shows it.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Settings
{
    public class RedeemCodeButton : HopeButton
    {
        protected override void OnClicked()
        {
            base.OnClicked();

            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<RedeemCodeDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }
    }
}
