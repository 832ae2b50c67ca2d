/*
 * Clicking creates the shop dialog through the dialog manager's factory and shows it.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class ShopButton : HopeButton
    {
        protected override void OnClicked()
        {
            ShopDialog shopDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<ShopDialog>();
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(shopDialog);
        }
    }
}
