/*
 * A dialog that asks the player to connect to Facebook through its SocialConnectButton. Each
 * activation resets the description to the connect prompt. A failed connection shows a failure
 * message instead. A successful connection closes this dialog and opens SocialFriendsListDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Social;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Social
{
    public class SocialNotConnectedDialog : BaseDialog
    {
        [SerializeField] private Text description;
        [SerializeField] private SocialConnectButton connectToFacebookButton;

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }
        protected override void OnCreated()
        {
            base.OnCreated();

            // These handlers are subscribed once at creation; ConnectionStarted is not handled.
            this.connectToFacebookButton.ConnectionSuccess += this.OnFacebookConnectionSuccess;
            this.connectToFacebookButton.ConnectionFailed += this.OnFacebookConnectionFailed;
        }

        protected override void OnActive()
        {
            base.OnActive();

            // The text is reset on each activation, so an earlier failure message does not
            // persist.
            this.SetDescription("social/not-connected-dialog/message-connect".Get());
        }

        private void SetDescription(string value)
        {
            this.description.text = value;
        }

        private void OnFacebookConnectionSuccess()
        {
            this.Close();

            var friendsListDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<SocialFriendsListDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(friendsListDialog);
        }
        private void OnFacebookConnectionFailed()
        {
            // The dialog stays open, so the player can press the connect button again.
            this.SetDescription("social/not-connected-dialog/message-failed-to-connect".Get());
        }
    }
}
