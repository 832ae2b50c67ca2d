/*
 * Shows a sprite fetched from a URL on a target Image, using RemoteSpriteService for the download
 * and showing an optional loading indicator while waiting. A cached copy returned at request time
 * can be shown at once, the download result then replaces it, and a failed download falls back to
 * that cached copy or else to the default sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Utilities
{
    public class RemoteSprite : MonoBehaviour
    {
        // External Handler for Sprite Download Event
        public event Action SpriteDownloaded;

        [SerializeField]
        private GameObject loadingIndicator = null;

        [SerializeField]
        private Sprite defaultSprite = null;

        [SerializeField]
        private Image target = null;

        [SerializeField]
        private bool lazyUpdate = true;

        private string url;
        private Sprite cachedSprite;

        public void SetSpriteURL(string url)
        {
            // Same URL, no need to update
            if (this.url == url)
            {
                return;
            }

            this.url = url;

            // Enable loading indicator
            if (loadingIndicator != null)
            {
                loadingIndicator.SetActive(true);
            }

            cachedSprite = Singleton<RemoteSpriteService>.Instance.DownloadSprite(url, OnDownloaded);
            // With lazyUpdate, the cached sprite appears before the download answers.
            if (lazyUpdate && cachedSprite != null)
            {
                target.sprite = cachedSprite;
            }
        }

        void OnDestroy()
        {
            if (Singleton<RemoteSpriteService>.HasInstance)
            {
                // Removes this object's pending callback so a late download result is never
                // delivered to it after destruction.
                Singleton<RemoteSpriteService>.Instance.UnregisterCallback(OnDownloaded);
            }
        }

        private void OnDownloaded(bool success, Sprite sprite, string url)
        {
            // Do not process the call if the URL is not matching
            if (url != this.url)
            {
                return;
            }

            if (loadingIndicator != null)
            {
                loadingIndicator.SetActive(false);
            }

            if (success)
            {
                target.sprite = sprite;
            }
            else
            {
                target.sprite = (cachedSprite != null) ? cachedSprite : defaultSprite;
            }

            SpriteDownloaded.InvokeIfNotNull();
        }
    }
}
