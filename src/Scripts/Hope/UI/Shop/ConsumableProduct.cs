// The store location of the special-offer products: a product's location is the ID of the game state it is
// offered at (TAStoreService.GetAvailableConsumables), here the SpecialOffers state.
using TaltaTix.Hope.Enums;

namespace TaltaTix.Hope.UI.Shop
{
    public enum ConsumableProduct
    {
        SpecialOffer = (int)GameStateID.SpecialOffers
    }
}
