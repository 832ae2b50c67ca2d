/*
 * Captures one frame from the main camera at a fixed resolution, shows it in the dialog and
 * publishes it as a shareable web page. Start builds the S3 form builder, hooks up the share
 * button and starts the Take coroutine. Take renders the camera into a temporary render texture,
 * copies the pixels into Result and encodes them as JPEG. The JPEG upload must succeed before an
 * HTML page pointing at that image is built and uploaded. Only when that second upload succeeds is
 * ScreenshotShareLinkReady raised; a failed request stops the chain and no event is raised.
 */
using System;
using System.Collections;
using System.Text;
using TaltaTix.Backend;
using TaltaTix.Backend.S3;
using TaltaTix.Dialog;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Social;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class CameraToScreenshotDialog : BaseDialog
    {
        /// <summary>
        /// Resources path of a text template that string.Format fills with placeholders {0} title,
        /// {1} description, {2} image URL and {3} redirect, in that order.
        /// </summary>
        private const string htmlPatternPath = "SocialShareRedirectPattern";
        private const string suffixJPEG = ".jpg";
        private const string suffixHTML = ".html";

        [SerializeField] private int screenshotWidth = 1920;
        [SerializeField] private int screenshotHeight = 1080;
        [SerializeField] private bool replaceOldScreenshot;

        /// <summary>
        /// Carries the link to the uploaded HTML page, not to the JPEG.
        /// </summary>
        public event Action<Uri> ScreenshotShareLinkReady;

        [SerializeField] private SocialScreenshotShareButton shareButton;

        [SerializeField] private RawImage displayUI;

        [SerializeField] private S3Config S3UploadConfig;

        private Camera targetCamera;
        private Coroutine takeScreenshot;
        /// <summary>
        /// Null until Take has finished its capture at the end of the first frame.
        /// </summary>
        public Texture2D Result { get; private set; }

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        private AWSWebFormBuilder builder;
        // Start is called before the first frame update
        private void Start()
        {
            // Created before the coroutine starts because both upload callbacks use this builder
            // for requests and share links.
            builder = new AWSWebFormBuilder(S3UploadConfig);
            shareButton.Init(this);

            targetCamera = Camera.main;
            Debug.Assert(targetCamera != null, "This scene don't have main camera");

            takeScreenshot = StartCoroutine(Take());
        }

        private IEnumerator Take()
        {
            // Delays the capture until the current frame has finished rendering.
            yield return new WaitForEndOfFrame();
            // The capture size comes from the serialized fields, not the screen; the texture has a
            // 24-bit depth buffer.
            RenderTexture renderTexture = RenderTexture.GetTemporary(screenshotWidth, screenshotHeight, 24, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.sRGB);
            Texture2D screenShot = new Texture2D(screenshotWidth, screenshotHeight, TextureFormat.RGB24, false);
            // The camera renders into the temporary texture, which must be active for ReadPixels;
            // both are then reset so the camera draws to the screen again before the texture is
            // released.
            targetCamera.targetTexture = renderTexture;
            targetCamera.Render();
            RenderTexture.active = renderTexture;
            screenShot.ReadPixels(new Rect(0, 0, screenshotWidth, screenshotHeight), 0, 0);
            targetCamera.targetTexture = null;
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(renderTexture);
            // In linear colour space each pixel is converted with Color.gamma before the JPEG is
            // encoded.
            if (QualitySettings.activeColorSpace == ColorSpace.Linear)
            {
                Color[] pixels = screenShot.GetPixels();
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = pixels[i].gamma;
                }
                screenShot.SetPixels(pixels);
            }
            // Pushes the pixel changes to the GPU so the RawImage shows them; mipmaps are not
            // updated.
            screenShot.Apply(false);
            Result = screenShot;

            displayUI.texture = screenShot;

            byte[] bytes = screenShot.EncodeToJPG();
            UploadScreenshotByRESTRequest(bytes);
        }

        private void UploadScreenshotByRESTRequest(byte[] screenshotBytes)
        {
            // One base name is shared by the JPEG and the HTML page so the page can reference the
            // image's link.
            string uniqueScreenshot = GetUniqueScreenshotName();
            string screenshotName = uniqueScreenshot + suffixJPEG;
            RESTRequest uploadJPEG = builder.BuildPostUploadRequest(screenshotName, screenshotBytes, AWSWebFormBuilder.ContentType.IMAGE, (x) =>
            {
                if (x.IsSuccess)
                {
                    UploadShareHtmlByRESTRequest(uniqueScreenshot);
                }

            });

            BackendService.Instance.SendRequest(uploadJPEG);
        }

        private void UploadShareHtmlByRESTRequest(string uniqueScreenshot)
        {
            string htmlName = uniqueScreenshot + suffixHTML;
            byte[] modifiedHtml = GetModifiedHtml(uniqueScreenshot);
            RESTRequest uploadHtml = builder.BuildPostUploadRequest(htmlName, modifiedHtml, AWSWebFormBuilder.ContentType.HTML, (x) =>
            {
                if (x.IsSuccess)
                {
                    Uri shareLink = builder.GetShareLink(htmlName);
                    ScreenshotShareLinkReady?.Invoke(shareLink);
                }
            });

            BackendService.Instance.SendRequest(uploadHtml);
        }

        private byte[] GetModifiedHtml(string currentScreenshotUniqueName)
        {
            // Fills the template with the share title, description and redirect from the game
            // config, plus the JPEG's public link.
            TextAsset htmlPattern = Resources.Load<TextAsset>(htmlPatternPath);
            GameConfig gameConfig = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig;

            string screenshotJpegName = currentScreenshotUniqueName + suffixJPEG;
            string imageUrl = builder.GetShareLink(screenshotJpegName).ToString();
            string htmlText = string.Format(htmlPattern.text, gameConfig.SocialShareTitle, gameConfig.SocialShareDescription, imageUrl, gameConfig.SocialShareRedirect);
            return Encoding.UTF8.GetBytes(htmlText);
        }

        private string GetUniqueScreenshotName()
        {
            // Built from the player id and local time to the second, so two captures by one player
            // in the same second share a name.
            return $"HopeScreenshot_{CurrentPlayer.Profile.PlayerId}_{DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")}";
        }
    }
}
