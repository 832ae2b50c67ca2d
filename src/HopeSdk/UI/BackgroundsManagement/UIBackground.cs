/*
 * Shows the current UI background sprite on an Image and follows changes from
 * UIBackgroundsManager. Inspector flags choose which path to load: main menu, rank info, or the
 * general path. Only the general path resizes the image so that it covers the screen. The
 * component subscribes in Start and unsubscribes on destroy if the manager still exists.
 */
using TaltaTix.Utilities;
using TaltaTix.ResourceMamanagement;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BackgroundsManagement
{
   public class UIBackground : MonoBehaviour
   {
      [SerializeField] private Image image;
      [SerializeField] private bool isMainMenu;
      [SerializeField] private bool isRankInfo;
      /// <summary>
      /// When set, Start skips the first background load but still subscribes to changes.
      /// </summary>
      [SerializeField] private bool disableUpdateOnStart;

      private RectTransform rectTransform;

      /// <summary>
      /// Cached here so SetSize works when OnEnable, which runs before Start, calls SetBackground.
      /// </summary>
      private void Awake()
      {
         rectTransform = image.GetComponent<RectTransform>();
      }

      private void Start()
      {
         if (!disableUpdateOnStart)
         {
            SetBackground(Singleton<UIBackgroundsManager>.Instance.GetActiveBackground());
         }

         Singleton<UIBackgroundsManager>.Instance.BackgroundChanged += SetBackground;
         image.color = Color.white;
      }


      /// <summary>
      /// Main menu instances reload the active background every time they are enabled.
      /// </summary>
      private void OnEnable()
      {
         if (!isMainMenu)
         {
            return;
         }

         SetBackground(Singleton<UIBackgroundsManager>.Instance.GetActiveBackground());
      }

      private void OnDestroy()
      {
         if (!Singleton<UIBackgroundsManager>.HasInstance)
         {
            return;
         }

         Singleton<UIBackgroundsManager>.Instance.BackgroundChanged -= SetBackground;
      }

      /// <summary>
      /// Scales to cover the screen, then converts to canvas units. Example: a 1920x1080 sprite on
      /// a 2400x1080 screen gives scaleWidth 1.25 and scaleHeight 1. Since 1920*1 &lt; 2400, the
      /// width scale is used, giving 2400x1350, which is then divided by the canvas scaleFactor.
      /// </summary>
      public void ResizeToFillScreen(float width, float height)
      {
         float scaleFactor = GetComponentInParent<Canvas>().scaleFactor;

         var scaleWidth = (float)Screen.width / width;
         var scaleHeight = (float)Screen.height / height;

         float scaleFactorForFill = width * scaleHeight < Screen.width ? scaleWidth : scaleHeight;

         SetSize((width * scaleFactorForFill) / scaleFactor, (height * scaleFactorForFill) / scaleFactor);
      }

      /// <summary>
      /// Loads the sprite from ResourceManager using the path that matches the flags.
      /// </summary>
      private void SetBackground(UIBackgroundData backgroundData)
      {
         if (isMainMenu)
         {
            var spriteMainMenu = Singleton<ResourceManager>.Instance.LoadAsset<Sprite>(backgroundData.MainMenuAssetPath);
            image.sprite = spriteMainMenu;
         }
         else if (isRankInfo)
         {
            var spriteRankInfo = Singleton<ResourceManager>.Instance.LoadAsset<Sprite>(backgroundData.RankInfoAssetPath);
            image.sprite = spriteRankInfo;
         }
         else
         {
            var sprite = Singleton<ResourceManager>.Instance.LoadAsset<Sprite>(backgroundData.AssetPath);
            image.sprite = sprite;
            ResizeToFillScreen(sprite.texture.width, sprite.texture.height);
         }
      }

      private void SetSize(float width, float height)
      {
         rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
         rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
      }
   }
}
