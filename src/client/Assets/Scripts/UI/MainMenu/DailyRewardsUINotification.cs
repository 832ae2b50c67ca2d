/*
 * Badge count is the number of daily rewards the current player's data reports as available.
 */
using TaltaTix.Hope.PlayerManagement;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class DailyRewardsUINotification : BaseUINotification
    {
        public override int GetNotificationCount()
        {
            return CurrentPlayer.Data.DailyRewardsAvailableCount();
        }
    }
}
