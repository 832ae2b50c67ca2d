/*
 * Lists eleven purchase kinds with implicit values, so BuySoftCurrency is 0 and QuestFastForward
 * is 10, and reordering members changes these numbers.
 */
namespace TaltaTix.Hope.Analytics.AnalyticsEnum
{
    public enum PurchaseType
    {
        BuySoftCurrency,
        CustomizeCharacter,
        BuyEmote,
        BuyCard,
        BuyEquipment,
        BuyLootBox,
        UpgradeInventory,
        UpgradeCard,
        CreateClan,
        EnhanceEquipment,
        QuestFastForward,
    }
}
