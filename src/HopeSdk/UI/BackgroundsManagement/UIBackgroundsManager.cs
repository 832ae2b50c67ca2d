/*
 * Singleton holding a fixed list of backgrounds and the active one. The constructor restores the
 * name saved in SettingsManager, falling back to the first entry. Changes reach UIBackground
 * instances through the BackgroundChanged delegate.
 */
using TaltaTix.Utilities;
using TaltaTix.Hope.SettingsManagement;
using System;

namespace TaltaTix.Hope.UI.BackgroundsManagement
{
   public class UIBackgroundsManager : Singleton<UIBackgroundsManager>
   {
      /// <summary>
      /// A public delegate field; listeners add and remove themselves with += and -=.
      /// </summary>
      public Action<UIBackgroundData> BackgroundChanged;

      private readonly UIBackgroundData[] backgrounds;
      private UIBackgroundData activeBackground;

      public UIBackgroundsManager()
      {
         backgrounds = new[] {
            new UIBackgroundData("Valiant", "AssetBundles/UI/Backgrounds/UIBGValiant", "AssetBundles/UI/Backgrounds/MainMenu/BGMainValiant", "AssetBundles/UI/Backgrounds/RankInfo/BGRankInfoValiant"),
            new UIBackgroundData("Horksbane", "AssetBundles/UI/Backgrounds/UIBGHorksBane", "AssetBundles/UI/Backgrounds/MainMenu/BGMainHorksbane", "AssetBundles/UI/Backgrounds/RankInfo/BGRankInfoHorksbane"),
            new UIBackgroundData("Dawnguard", "AssetBundles/UI/Backgrounds/UIBGDawnguard", "AssetBundles/UI/Backgrounds/MainMenu/BGMainDawnguard", "AssetBundles/UI/Backgrounds/RankInfo/BGRankInfoDawnguard"),
            new UIBackgroundData("Talon", "AssetBundles/UI/Backgrounds/UIBGTalon", "AssetBundles/UI/Backgrounds/MainMenu/BGMainTalon", "AssetBundles/UI/Backgrounds/RankInfo/BGRankInfoTalon"),
            new UIBackgroundData("Ethereal", "AssetBundles/UI/Backgrounds/UIBGEthereal", "AssetBundles/UI/Backgrounds/MainMenu/BGMainEthereal", "AssetBundles/UI/Backgrounds/RankInfo/BGRankInfoEthereal"),
            new UIBackgroundData("Cyber", "AssetBundles/UI/Backgrounds/UIBGCyber", "AssetBundles/UI/Backgrounds/MainMenu/BGMainCyber", "AssetBundles/UI/Backgrounds/RankInfo/BGRankInfoCyber")
         };

         // The first background's name is passed as the default, and ?? also covers a saved name
         // that matches no entry. SetActiveBackground then writes the name back to settings.
         string backgroundName = Singleton<SettingsManager>.Instance.GetBackground(backgrounds[0].Name);
         UIBackgroundData background = GetBackgroundByName(backgroundName);
         SetActiveBackground(background ?? backgrounds[0]);
      }

      /// <summary>
      /// Notifies listeners, then saves the name.
      /// </summary>
      public void SetActiveBackground(UIBackgroundData background)
      {
         activeBackground = background;
         if(BackgroundChanged != null)
         {
            BackgroundChanged.Invoke(background);
         }
         Singleton<SettingsManager>.Instance.SetBackground(background.Name);
      }

      /// <summary>
      /// Notifies listeners without changing the active background or saving it. An unknown name
      /// passes null to the listeners.
      /// </summary>
      public void SetRankInfoBackground(string name)
      {
         UIBackgroundData background = GetBackgroundByName(name);
         if(BackgroundChanged == null)
         {
            return;
         }
         BackgroundChanged.Invoke(background);
      }

      public UIBackgroundData GetActiveBackground()
      {
         return activeBackground;
      }
      
      /// <summary>
      /// Returns the internal array itself, not a copy.
      /// </summary>
      public UIBackgroundData[] GetBackgrounds()
      {
         return backgrounds;
      }

      /// <summary>
      /// Linear search with exact, case-sensitive string equality; returns null when nothing
      /// matches.
      /// </summary>
      public UIBackgroundData GetBackgroundByName(string name)
      {
         for (int i = 0; i < backgrounds.Length; i++)
         {
            if (backgrounds[i].Name == name)
            {
               return backgrounds[i];
            }
         }

         return null;
      }
   }
}
