/*
 * Button that opens the shop dialog when clicked.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Dialog;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.LootBox
{
    public class BuyMoreButton : HopeButton
    {
        protected override void OnClicked()
        {
            ShopDialog shopDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ShopDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(shopDialog);
        }
    }
}
