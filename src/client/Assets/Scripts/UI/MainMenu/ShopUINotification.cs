/*
 * Shop badge whose count is always zero, so UpdateNotification hides it.
 */
namespace TaltaTix.Hope.UI.MainMenu
{
    public class ShopUINotification : BaseUINotification
    {
        public override int GetNotificationCount()
        {
            return 0;
        }
    }
}
