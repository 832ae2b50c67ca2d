/*
 * The title screen dialog offers a guest start button and a social login button inside a login
 * group that stays hidden until ShowLogin. A start click or a successful social connection raises
 * Authenticate for the caller to continue. A failed connection shows an error and then the login
 * group again. HideContent hides the group, fires the logo fade-out trigger, and invokes its
 * callback once that animation ends.
 */
using UnityEngine;
using TaltaTix.Hope.UI.Social;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Dialog;
using TaltaTix.Utilities;
using System;

namespace TaltaTix.Hope.UI.Title
{
    public class TitleDialog : BaseDialog
    {
        [SerializeField] private SocialConnectButton socialLoginButton;
        [SerializeField] private HopeButton startGameButton;
        [SerializeField] private GameObject loginGroup;
        [SerializeField] private GameObject logo;
        [SerializeField] private Animator logoTransition;
        /// <summary>
        /// The Animator trigger name that HideContent fires on logoTransition.
        /// </summary>
        [SerializeField] private string fadeOutAnimationTrigger = "Hide";

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }

        /// <summary>
        /// Raised by both the guest start path and a successful social connection, so subscribers
        /// cannot tell which one it was.
        /// </summary>
        public event Action Authenticate;
        public void ShowLogin()
        {
            this.loginGroup.SetActive(true);
        }

        public void HideContent(Action callback)
        {
            this.loginGroup.SetActive(false);
            // The callback runs asynchronously, after the logo animation, not before HideContent
            // returns.
            this.StartCoroutine(this.WaitForHideLogo(callback));
        }

        private System.Collections.IEnumerator WaitForHideLogo(Action callback)
        {
            this.logoTransition.SetTrigger(this.fadeOutAnimationTrigger);
            // Gives the Animator a frame to process the trigger before WaitAnimationEnd starts
            // waiting.
            yield return new WaitForEndOfFrame();
            yield return new WaitAnimationEnd(this.logoTransition);

            if (callback != null)
            {
                callback();
            }
        }


        protected override void OnCreated()
        {
            base.OnCreated();
            this.startGameButton.ButtonClicked += this.OnClickStartGame;
            this.socialLoginButton.ConnectionStarted += this.OnClickSocialLogin;
            this.socialLoginButton.ConnectionSuccess += this.OnSocialConnectSuccess;
            this.socialLoginButton.ConnectionFailed += this.OnSocialConnectFailed;

            // Hidden at creation; the caller reveals it with ShowLogin.
            this.loginGroup.SetActive(false);
        }

        /// <summary>
        /// Removes each of the four handlers added in OnCreated.
        /// </summary>
        protected override void OnClosed()
        {
            base.OnClosed();
            this.startGameButton.ButtonClicked -= this.OnClickStartGame;
            this.socialLoginButton.ConnectionStarted -= this.OnClickSocialLogin;
            this.socialLoginButton.ConnectionSuccess -= this.OnSocialConnectSuccess;
            this.socialLoginButton.ConnectionFailed -= this.OnSocialConnectFailed;
        }

        private void OnClickStartGame()
        {
            this.loginGroup.SetActive(false);

            if (this.Authenticate != null)
            {
                this.Authenticate();
            }
        }

        private void OnClickSocialLogin()
        {
            // The buttons are hidden once a connection starts, whether it is a login or an unlink.
            this.loginGroup.SetActive(false);
        }

        private void OnSocialConnectSuccess()
        {
            if (this.Authenticate != null)
            {
                this.Authenticate();
            }
        }

        private void OnSocialConnectFailed()
        {
            // The login group, hidden when the connection started, comes back only after the error
            // message is dismissed.
            HopeDialogHelper.ShowMessage("common/misc/error".Get(), "social/not-connected-dialog/message-failed-to-connect".Get(), () =>
            {
                this.ShowLogin();
            });
        }
    }
}
