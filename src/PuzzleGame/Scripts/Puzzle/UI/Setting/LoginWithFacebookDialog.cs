/*
 * A dialog that offers to link or unlink the social account. Init must be called before the dialog
 * is shown: it stores the settings button, sets the texts for the current login state and
 * subscribes to the connect button's outcomes. On success the button's label is refreshed and the
 * dialog closes. On failure an error message is shown and the dialog stays open.
 */
using TaltaTix.Dialog;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Social;

namespace TaltaTix.Hope.UI.Settings
{
    public class LoginWithFacebookDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private Text headerText;

        [SerializeField]
        [NotNull]
        private Text connectToFacebookButtonText;

        [SerializeField]
        [NotNull]
        private SocialConnectButton connectToFacebookButton;

        /// <summary>
        /// Assigned only in Init. OnConnectToFacebookSuccess dereferences it, so Init has to run
        /// before a connection can succeed.
        /// </summary>
        private LoginWithFacebookButton loginButton;

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }

        public void Init(LoginWithFacebookButton loginButton)
        {
            this.loginButton = loginButton;
            UpdateHeaderText();

            connectToFacebookButton.ConnectionSuccess += OnConnectToFacebookSuccess;
            connectToFacebookButton.ConnectionFailed += OnConnectToFacebookFailed;
        }

        private void UpdateHeaderText()
        {
            // The login state is read once, at Init. The header reuses the settings button's login
            // and logout keys, and the action button switches between the link and unlink keys.
            var isLogin = PlayerManagement.CurrentPlayer.IsSocialLoggedIn;
            headerText.text = isLogin ? LocalizationKey.SettingsDialogButtonFacebookLogout.Get() : LocalizationKey.SettingsDialogButtonFacebookLogin.Get();
            connectToFacebookButtonText.text = isLogin ? LocalizationKey.CommonSocialFacebookUnlinkButton.Get() : LocalizationKey.CommonSocialFacebookLinkButton.Get();
        }

        private void OnConnectToFacebookSuccess()
        {
            loginButton.UpdateLoginText();
            Close();
        }

        private void OnConnectToFacebookFailed()
        {
            // The dialog is not closed here, so the player can try again.
            HopeDialogHelper.ShowMessage(LocalizationKey.CommonMiscError.Get(), LocalizationKey.SocialNotConnectedDialogMessageFailedToConnect.Get(), null);
        }
    }
}
