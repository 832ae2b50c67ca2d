/*
 * Opens a social dialog chosen by the current player's social login state.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Social;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class SocialButton : HopeButton
    {
        protected override void OnClicked()
        {
            // A logged-in player gets the friends list. Otherwise the not-connected dialog is
            // shown, so the friends list is never opened without a social login.
            if (CurrentPlayer.IsSocialLoggedIn)
            {
                SocialFriendsListDialog socialFriendsListDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<SocialFriendsListDialog>();
                MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(socialFriendsListDialog);
            }
            else
            {
                SocialNotConnectedDialog socialNotConnectedDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<SocialNotConnectedDialog>();
                MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(socialNotConnectedDialog);
            }
        }
    }
}
