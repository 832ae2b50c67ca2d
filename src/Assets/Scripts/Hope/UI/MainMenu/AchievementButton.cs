/*
 * Main-menu button that creates the achievements dialog through the DialogManager factory and
 * shows it when clicked.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.AchievementsManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class AchievementButton : HopeButton
    {
        protected override void OnClicked()
        {
            var achievementDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<AchievementsDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(achievementDialog);
        }
    }
}
