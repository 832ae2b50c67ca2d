/*
 * Shows the current player's name, level and XP progress, reading them in Start and again on every
 * UserDataChanged event. The handler is removed in OnDestroy when a player still exists. Below max
 * level, the XP text and bar show progress within the current level, measured from its minimum XP,
 * not the total.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class PlayerProfilePanel : MonoBehaviour
    {
        [SerializeField]
        private Text playerName = null;

        [SerializeField]
        private Text currentLevel = null;
        
        [SerializeField]
        private Text currentXP = null;

        [SerializeField]
        private ProgressBar progressBar = null;

        private void Start()
        {
            // Start expects the player manager to hold a current player already, because the
            // profile is read right away.
            Debug.Assert(Singleton<PlayerManager>.Instance.CurrentPlayer != null);

            this.SetCurrentLevel(CurrentPlayer.Profile.Level);
            this.SetPlayerName(CurrentPlayer.Profile.Name);
            
            CurrentPlayer.Data.UserDataChanged += OnUserDataChanged;
        }

        private void OnUserDataChanged()
        {    
            this.SetCurrentLevel(CurrentPlayer.Profile.Level);
            this.SetPlayerName(CurrentPlayer.Profile.Name);
        }

        private void SetPlayerName(string name)
        {
            Debug.Assert(playerName != null, "PlayerName(UI Text) not assigned");
            playerName.text = name;
        }

        /// <summary>
        /// Example: current level minimum 1000, next level minimum 1500, player XP 1200. This gives
        /// SetXP(200, 500), so the text shows "200" and the bar sits at 0.4.
        /// </summary>
        private void SetCurrentLevel(int level)
        {
            Debug.Assert(currentLevel != null, "CurrentLevel(UI Text) not assigned");
            currentLevel.text = level.ToString();
            
            long currentPlayerXP = CurrentPlayer.Profile.XP;
            long currentLevelXP = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPlayerLevelByLevel(level, false).MinimumExperienceRequired;
        
            GameDataPlayerLevel playerLevel = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPlayerLevelByLevel(level + 1, true);
        
            // A null next level means max level: both arguments become the total XP, which shows
            // the total and fills the bar.
            if (playerLevel != null)
            {
                long requiredPlayerXP = playerLevel.MinimumExperienceRequired;
                
                this.SetXP(currentPlayerXP - currentLevelXP, requiredPlayerXP - currentLevelXP);
            }
            else
            {
                this.SetXP(currentPlayerXP, currentPlayerXP); // Max Level reached
            }
        }
        
        /// <summary>
        /// The XP text is optional while the bar must be assigned. The bar's range is reset to 0..1
        /// on every call and its value is the ratio.
        /// </summary>
        private void SetXP(long playerXP, long requiredXp)
        {
            if (currentXP != null)
            {
                currentXP.text = playerXP.ToString("N0");
            }
            
            Debug.Assert(this.progressBar != null, "progressBar is not assigned");
            
            this.progressBar.SetRangeValues(0, 1.0f);
            // The float cast avoids integer division, which would show 0 for any partial level.
            this.progressBar.SetValue(playerXP / (float)requiredXp);
        }
        
        private void OnDestroy()
        {
            if (CurrentPlayer.Exists)
            {
                CurrentPlayer.Data.UserDataChanged -= OnUserDataChanged;
            }
        }
    }
}
