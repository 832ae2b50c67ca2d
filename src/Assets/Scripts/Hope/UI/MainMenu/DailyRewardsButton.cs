/*
 * Button for claiming the free daily loot box; its interactable state and icon follow the player's
 * remaining daily reward count. It disables itself before asking LootBoxManager for the box and
 * re-checks the count in the callback, so it is not interactable while a request is pending.
 */
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class DailyRewardsButton : HopeButton
    {
        [SerializeField] [NotNull] private Image activeIcon;
        [SerializeField] [NotNull] private Image inactiveIcon;

        protected override void OnClicked()
        {
            GetFreeLootBox();
        }

        /// <summary>
        /// Re-checks the count each time the button is enabled, so the state is current whenever
        /// the menu reappears.
        /// </summary>
        protected override void OnEnable()
        {
            SetActiveByRewardsCount();
        }

        private void GetFreeLootBox()
        {
            SetActive(false);
            Singleton<LootBoxManager>.Instance.GetFreeLootBox(SetActiveByRewardsCount);
        }

        private void SetActiveByRewardsCount()
        {
            SetActive(PlayerManagement.CurrentPlayer.Data.DailyRewardsAvailableCount() > 0);
        }

        private void SetActive(bool isActive)
        {
            interactable = isActive;
            activeIcon.gameObject.SetActive(isActive);
            inactiveIcon.gameObject.SetActive(!isActive);
            // Points the button's image at the visible icon so that the Selectable's transition
            // tint applies to it.
            base.image = isActive ? activeIcon : inactiveIcon;
        }
    }
}
