using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;
namespace TaltaTix.Hope.UI.MainMenu
{
    using TaltaTix.Dialog;
    using TaltaTix.Hope.Analytics;
    using TaltaTix.Hope.Clans;
    using TaltaTix.Hope.LootBox;
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.Tutorial;
    using TaltaTix.Hope.UI.Clans;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.Utilities;

    public class ClanButton : HopeButton
    {
        protected override void OnClicked()
        {
            // Level strictly below the unlock level is refused. With an unlock level of 10, level
            // 9 sees the message and level 10 passes.
            if (CurrentPlayer.Profile.Level < GameAuthentication.Instance.GameData.GameConfig.ClanUnlockLevel)
            {
                var title = "clans/common/error/not-enough-level-to-participate-in-clan-activity/title".Get();
                var content = string.Format("clans/common/error/not-enough-level-to-participate-in-clan-activity/message".Get(), GameAuthentication.Instance.GameData.GameConfig.ClanUnlockLevel);
                HopeDialogHelper.ShowMessage(title, content);
                return;
            }

            // Players already in a clan open their clan, and everyone else gets the clan search.
            if (ClanSystem.Instance.PlayerClan != null)
            {
                ClanDialog.Show();
            }
            else
            {
                var searchDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ClansSearchDialog>();
                MonoSingleton<DialogManager>.Instance.ShowDialog(searchDialog);
            }
        }
    }
}
