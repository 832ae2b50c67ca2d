/*
 * Holds a background's name, used as the lookup and settings key, together with its sprite paths
 * for general screens, the main menu and rank info.
 */
namespace TaltaTix.Hope.UI.BackgroundsManagement
{
   public class UIBackgroundData
   {
      public UIBackgroundData(string name, string assetPath, string mainMenuAssetPath, string rankInfoAssetPath)
      {
         Name = name;
         AssetPath = assetPath;
         MainMenuAssetPath = mainMenuAssetPath;
         RankInfoAssetPath = rankInfoAssetPath;
      }

      public string Name { get; private set; }
      public string AssetPath { get; private set; }
      public string MainMenuAssetPath { get; private set; }
      public string RankInfoAssetPath { get; private set; }
   }
}
