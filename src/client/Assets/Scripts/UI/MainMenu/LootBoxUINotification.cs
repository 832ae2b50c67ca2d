/*
 * Badge count is the number of loot boxes in the loot box manager's player list.
 */
using TaltaTix.Hope.LootBox;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class LootBoxUINotification : BaseUINotification
    {
        public override int GetNotificationCount()
        {
            return Singleton<LootBoxManager>.Instance.PlayerLootBoxes.Count;
        }
    }
}
