/*
 * Shows a news image from a URL and animates the banner in and out. A URL found in the shared
 * cache is shown at once. Otherwise the download is handed to RemoteSprite. When the download
 * finishes, the sprite now in targetImage is stored in the cache under the last URL set, so other
 * banners sharing that dictionary can skip the download.
 */
using System.Collections.Generic;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.News
{
  public class NewsBanner : MonoBehaviour
  {
    private const string animationHiddenParameter = "isHidden";
    
    [SerializeField]
    [NotNull]
    private RemoteSprite remoteSprite;
    
    [SerializeField]
    [NotNull]
    private Image targetImage;
    
    [SerializeField]
    [NotNull]
    private Animator animator;

    /// <summary>
    /// Shared with other banners by the caller; while it is null, nothing is cached and every URL
    /// is downloaded.
    /// </summary>
    private Dictionary<string, Sprite> cacheDictionary;
    /// <summary>
    /// The most recent URL passed to SetImageURL; it is used as the cache key when a download
    /// completes.
    /// </summary>
    private string url;

    public void SetCacheDictionary(Dictionary<string, Sprite> cacheDictionary)
    {
      this.cacheDictionary = cacheDictionary;
    }

    public void SetImageURL(string imageURL)
    {
      url = imageURL;
      
      if (cacheDictionary != null && cacheDictionary.TryGetValue(imageURL, out Sprite sprite))
      {
        targetImage.sprite = sprite;
      }
      else
      {
        remoteSprite.SetSpriteURL(imageURL);
      }
    }

    public void Show()
    {
      // The Animator must define a bool parameter named isHidden; false plays the shown state.
      animator.SetBool(animationHiddenParameter, false);  
    }

    public void Hide()
    {
      animator.SetBool(animationHiddenParameter, true);
    }

    private void Awake()
    {
      // Subscribed in Awake so the cache is filled even for downloads that start before this
      // banner is shown.
      remoteSprite.SpriteDownloaded += OnSpriteDownloaded;
    }

    private void OnSpriteDownloaded()
    {
      if (cacheDictionary != null)
      {
        cacheDictionary[url] = targetImage.sprite;
      }
    }
  }
}
