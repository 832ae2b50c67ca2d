/*
 * Saves the active preset, then opens the profile dialog for the current player's own ID.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class ProfileButton : HopeButton
    {
        protected override void OnClicked()
        {
            // The preset is saved with a null argument before the profile dialog opens over the
            // menu.
            CurrentPlayer.PresetManager.SaveActivePreset(null);
			
            PlayerProfileDialog playerProfileDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<PlayerProfileDialog>();
            playerProfileDialog.SetPlayer(CurrentPlayer.Profile.PlayerId);
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(playerProfileDialog);
        }
    }
}
