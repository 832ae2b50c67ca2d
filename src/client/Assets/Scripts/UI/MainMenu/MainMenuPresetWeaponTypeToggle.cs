/*
 * Main menu look for a preset weapon type tab. Each override first runs the base toggle behavior.
 * Locking also shows or hides the lock icon group. Active and inactive states switch the tab
 * background sprite and tint the icon with the serialized colors, so all five references must be
 * assigned in the inspector.
 */
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Inventory
{
    public class MainMenuPresetWeaponTypeToggle : PresetWeaponTypeToggle
    {
        [Header("Background")]
        [SerializeField]
        private Image       tabBG              = null;
                            
        [SerializeField]    
        private Sprite      activeBGSprite     = null;
                            
        [SerializeField]
        private Sprite      inactiveBGSprite   = null;

        [Header("Icon")]
        [SerializeField]
        private Image       tabIcon            = null;
                            
        [SerializeField]    
        private Color       activeIconColor;
                            
        [SerializeField]
        private Color       inactiveIconColor;

        [SerializeField]
        private GameObject  lockIconGroup      = null;
        
        public override void SetToggleLocked(bool isLock)
        {
            base.SetToggleLocked(isLock);
            // Runs after the base lock handling, so the lock icons always match the last isLock
            // value passed in.
            lockIconGroup.SetActive(isLock);
        }
        
        protected override void ShowVisualActive()
        {
            base.ShowVisualActive();

            // The sprite and color are swapped together, so background and icon never show
            // different states.
            tabBG.sprite        = this.activeBGSprite;
            tabIcon.color       = this.activeIconColor;
        }

        protected override void ShowVisualInactive()
        {
            base.ShowVisualInactive();

            tabBG.sprite        = inactiveBGSprite;
            tabIcon.color       = inactiveIconColor;
        }
    }
}
