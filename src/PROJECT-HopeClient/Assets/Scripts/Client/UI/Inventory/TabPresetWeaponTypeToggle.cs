/*
 * Adds tab visuals to the base weapon-type toggle. Each of three states, selected, unselected and
 * locked, sets the text color, background sprite and icon from its own serialized set and records
 * ActiveType, which the toggles panel uses as its sort key. It also shows or hides a new tag from
 * the base IsNew.
 */
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Inventory
{
    public class TabPresetWeaponTypeToggle : PresetWeaponTypeToggle
    {
        /// <summary>
        /// Starts as Disable until a visual method runs, so a tab that has never been refreshed
        /// sorts with the locked tabs.
        /// </summary>
        public PresetToggleActiveType ActiveType { get; private set; } = PresetToggleActiveType.Disable;

        /// <summary>
        /// Member order is significant: the panel sorts on these values, so reordering them changes
        /// the tab order.
        /// </summary>
        public enum PresetToggleActiveType
        {
            Selected,
            Unselected,
            Disable
        }

        [SerializeField] private GameObject tagNew;

        [Header("Background")]
        [SerializeField] private Image    tabBG;
        [SerializeField] private Sprite   activeBGSprite;
        [SerializeField] private Sprite   inactiveBGSprite;
        [SerializeField] private Sprite   lockBGSprite;

        [Header("Tab Name")]
        [SerializeField] private Text     tabName;
        [SerializeField] private Color    activeTextColor;
        [SerializeField] private Color    inactiveTextColor;
        [SerializeField] private Color    lockTextColor;

        [Header("Icon")]
        [SerializeField] private Image  tabIcon;
        [SerializeField] private Sprite activeIcon;
        [SerializeField] private Sprite inactiveIcon;
        [SerializeField] private Sprite lockIcon;
        
        [SerializeField] private Animator parentAnimator;

        /// <summary>
        /// Tie-breaker among tabs that share the same ActiveType in the panel's ordering.
        /// </summary>
        [SerializeField] private int buttonIndex;

        public Animator ParentAnimator => parentAnimator;
        public int      ButtonIndex    => buttonIndex;

        public void RefreshTagNew()
        {
            tagNew.SetActive(IsNew());
        }

        public override void SetToggleLocked(bool isLock)
        {
            // The base handles locking first; the locked branch below then replaces the base
            // visuals with the lock sprites.
            base.SetToggleLocked(isLock);

            if (isLock)
            {
                tabName.color = lockTextColor;
                tabBG.sprite = lockBGSprite;
                tabIcon.sprite = lockIcon;
                ActiveType = PresetToggleActiveType.Disable;
            }
            else
            {
                // When unlocked, the visuals follow isOn as it stands at this moment.
                if (isOn)
                {
                    ShowVisualActive();
                }
                else
                {
                    ShowVisualInactive();
                }
            }
        }

        protected override void ShowVisualActive()
        {
            // Base visuals are applied first so that this tab's sprites and colors take
            // precedence.
            base.ShowVisualActive();

            tabName.color = activeTextColor;
            tabBG.sprite = activeBGSprite;
            tabIcon.sprite = activeIcon;
            ActiveType = PresetToggleActiveType.Selected;
        }

        protected override void ShowVisualInactive()
        {
            base.ShowVisualInactive();

            tabName.color = inactiveTextColor;
            tabBG.sprite = inactiveBGSprite;
            tabIcon.sprite = inactiveIcon;
            // Recording Unselected here places this tab between the selected and locked tabs when
            // the panel sorts.
            ActiveType = PresetToggleActiveType.Unselected;
        }
    }
}
