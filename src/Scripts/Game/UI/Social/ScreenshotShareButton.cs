/*
 * A button that shares a screenshot link to Facebook. It starts non-interactable and becomes
 * clickable once the dialog passed to Init raises ScreenshotShareLinkReady. A click disables it,
 * then either shares under a loading overlay when logged in or shows a login-required message. On
 * completion it is re-enabled and raises ShareSuccess or ShareFailure.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.SocialMedia;
using TaltaTix.Utilities;
using System;
using TaltaTix.IO;
using NotNullAttributeInspector = TaltaTix.Utilities.Inspector.NotNullAttribute;

namespace TaltaTix.Hope.UI.Social
{
    public class SocialScreenshotShareButton : HopeButton
    {
        private Uri shareLink;
        private CameraToScreenshotDialog dialog;
        public event Action ShareSuccess;
        public event Action ShareFailure;

        public void Init(CameraToScreenshotDialog screenShotDialog)
        {
            this.dialog = screenShotDialog;
            this.dialog.ScreenshotShareLinkReady += this.OnShareLinkReady;
        }

        public void OnShareLinkReady(Uri shareLink)
        {
            this.shareLink = shareLink;
            this.interactable = true;
        }

        protected override void Awake()
        {
            base.Awake();
            // The button stays disabled until OnShareLinkReady supplies a link, so clicking is
            // blocked until a link exists.
            this.interactable = false;
        }

        protected override void OnClicked()
        {
            // It is disabled while the share or the message is pending, so repeated taps cannot
            // start a second share.
            this.interactable = false;
            var platform = Singleton<PlatformManager>.Instance.Get(PlatformType.Facebook) as FacebookPlatform;

            if (platform.IsLoggedIn())
            {
                LoadingOverlay.ShowLoading(true);
                Debug.Assert(this.shareLink != null, "Share link cannot be null");
                var content = new FacebookShareContent(this.shareLink, string.Empty, string.Empty);
                platform.Share(content, this.OnShareComplete);
            }
            else
            {
                HopeDialogHelper.ShowMessage("social/screenshot-share-button/unable-to-share".Get(),  "social/screenshot-share-button/need-to-login-facebook".Get(),
                () =>
                {
                    // The button is re-enabled only after the player dismisses the message.
                    this.interactable = true;
                });
            }
        }

        private void OnShareComplete(bool isSuccess)
        {
            // The button is re-enabled whatever the outcome, and the overlay shown in OnClicked is
            // closed here.
            this.interactable = true;
            LoadingOverlay.LoadingFinish();
            if (isSuccess)
            {
                if (this.ShareSuccess != null)
                {
                    this.ShareSuccess();
                }
            }
            else
            {
                if (this.ShareFailure != null)
                {
                    this.ShareFailure();
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // This requires Init to have run, since dialog is dereferenced when unsubscribing.
            this.dialog.ScreenshotShareLinkReady -= this.OnShareLinkReady;
        }
    }
}
