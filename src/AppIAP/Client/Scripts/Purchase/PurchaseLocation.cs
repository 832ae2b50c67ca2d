// Where a bought store product was offered, which says how its reward is granted: a product's location is the
// ID of the game state it is offered at (TAStoreService.GetAvailableConsumables).
using TaltaTix.Hope.Enums;

namespace TaltaTix.Hope.Purchase
{
    public enum PurchaseLocation
    {
        CurrencyShop = (int)GameStateID.InAppPurchase,
        SpecialPackage = (int)GameStateID.SpecialOffers
    }
}
