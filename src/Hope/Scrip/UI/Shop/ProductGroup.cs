// The store locations the shop panels list: a product's location is the ID of the game state it is offered at
// (TAStoreService.GetAvailableConsumables), the bank shop's being the InAppPurchase state.
using TaltaTix.Hope.Enums;

namespace TaltaTix.Hope.UI.Shop
{
    public static class ProductGroup
    {
        public const int BankShop = (int)GameStateID.InAppPurchase;
    }
}
