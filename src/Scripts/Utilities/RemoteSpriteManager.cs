using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Cache;
using TaltaTix.Utilities;
using UnityEngine;

/// <summary>
/// Each URL is downloaded at most once per session. Cached bytes are served meanwhile, and their
/// last-modified date lets unchanged files skip re-downloading.
/// </summary>
public class RemoteSpriteService : Singleton<RemoteSpriteService>
{
    public delegate void DownloadResultHandler(bool success, Sprite sprite, string url);

    private const string cacheIDPrefix = "remoteSprite_";
    /// <summary>
    /// Default cache validity of 30 days, applied each time a download is saved.
    /// </summary>
    private TimeSpan cacheDuration = new TimeSpan(30, 0, 0, 0);

    // Sprites that have been updated (downloaded) this session
    private HashSet<string> updatedThisSession = new HashSet<string>();

    // Collection of callbacks that are still waiting for download to complete
    private List<DownloadResultHandler> pendingCallbacks = new List<DownloadResultHandler>();

    /// <summary>
    /// Returns the cached sprite, or null, at once, then reports the download through callback.
    /// After a successful update this session, the callback runs synchronously with the cached
    /// content.
    /// </summary>
    public Sprite DownloadSprite(string spriteURL, DownloadResultHandler callback)
    {
        Sprite result = null;
        TextureCacheData cache = GetCache(spriteURL);

        // Ensure that we only download new sprite(s) once per session
        if (!updatedThisSession.Contains(spriteURL))
        {
            DateTime? modifiedSince = null;

            // If cached data is valid, return it and retrieve last retrieved date for future download
            if (cache.Metadata.IsValid())
            {
                byte[] rawBytes;
                // The last-modified date is only sent when cached bytes exist, so an empty cache
                // forces a full download.
                if (cache.TryGetData(out rawBytes) && rawBytes.Length > 0)
                {
                    modifiedSince = cache.Metadata.LastModified;
                    result = CreateSprite(CreateTexture(rawBytes));
                }
            }

            Singleton<FileDownloadService>.Instance.Download(spriteURL, (success, response) =>
            {
                OnFileDownloaded(success, spriteURL, response, callback);
            }, modifiedSince);

            // Async operation, add to each caller to queue
            pendingCallbacks.Add(callback);
        }
        else if (callback != null)
        {
            // Already fetched this session, simply return its content from cache
            result = CreateSprite(cache.GetTexture());
            callback(true, result, spriteURL);
        }

        return result;
    }

    public void SetCacheDuration(TimeSpan duration)
    {
        cacheDuration = duration;
    }

    public void UnregisterCallback(DownloadResultHandler callback)
    {
        // Removes only the first matching entry. Delegates compare by target and method, so a
        // destroyed RemoteSprite removes its own handler.
        int index = pendingCallbacks.IndexOf(callback);
        if (index >= 0)
        {
            pendingCallbacks.RemoveAt(index);
        }
    }

    private TextureCacheData GetCache(string spriteURL)
    {
        string fileID = GetFileID(spriteURL);
        return CacheManager.Instance.Get<TextureCacheData>(fileID);
    }

    private string GetFileID(string spriteURL)
    {
        // Escaping turns any URL into one flat ID, including slashes and colons, keeping distinct
        // URLs distinct.
        return cacheIDPrefix + Uri.EscapeDataString(spriteURL);
    }

    private void OnFileDownloaded(bool success, string spriteURL, DownloadRequestResponse response, DownloadResultHandler callback)
    {
        Sprite result = null;

        if (success && response != null)
        {
            TextureCacheData cache = GetCache(spriteURL);

            // When nothing was downloaded, the file is unchanged and the cached texture is reused.
            if (response.IsDownloaded)
            {
                // Set/overwrite the cache content and metadata
                Texture2D texture = CreateTexture(response.RawBytes);
                cache.SetTextureData(texture);
                // Stored in UTC so later comparisons do not depend on the device's time zone.
                cache.Metadata.SetLastModified(response.LastModified.ToUniversalTime());
                cache.Metadata.SetDuration(cacheDuration);

                // Persist to local storage
                cache.Save();

                result = CreateSprite(texture);
            }
            else
            {
                // Return cached content
                result = CreateSprite(cache.GetTexture());
            }

            // Ensures that we skip other future sprite downloads within the same session
            if (!updatedThisSession.Contains(spriteURL))
            {
                updatedThisSession.Add(spriteURL);
            }
        }
        else
        {
            if (success)
            {
                Debug.Assert(false, "Corrupted download response, no exception!");
            }
            success = false;
        }

        // Callbacks unregistered meanwhile, for example by a destroyed RemoteSprite, are not
        // called.
        if (pendingCallbacks.Contains(callback) && callback != null)
        {
            callback(success, result, spriteURL);

            // Callback's no longer needed after processing, remove it from queue
            UnregisterCallback(callback);
        }
    }

    private Sprite CreateSprite(Texture2D texture)
    {
        // Uses the whole texture with a centred pivot.
        return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    private Texture2D CreateTexture(byte[] rawBytes)
    {
        // The 0x0 size is a placeholder, since LoadImage resizes the texture to the decoded image.
        Texture2D texture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
        texture.LoadImage(rawBytes);

        return texture;
    }
}
