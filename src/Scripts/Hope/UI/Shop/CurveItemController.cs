/*
 * Curve-layout item controllers for the bank's hard and soft currency items. The hard currency
 * controller can switch the buy button on every item at once.
 */
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    class BankHardCurrencyShopCurveItemController : CurveItemController<Shop.ShopHardCurrencyItem>
    {
        public void EnableAllButtons(bool status)
        {
            foreach (var item in items)
            {
                item.EnableBuyButton(status);
            }
        }
    }

    class BankSoftCurrencyShopCurveItemController : CurveItemController<Shop.ShopSoftCurrencyItem>
    {
    }
}
