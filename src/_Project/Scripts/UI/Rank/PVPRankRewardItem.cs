/*
 * Base for reward items in the rank panel that share a single selection through
 * PVPRankRewardInfoPanel. A click asks the panel to select this item, or to clear the selection if
 * this item is already selected. Items react to the panel's SelectionChanged event by selecting or
 * unselecting themselves. Selecting shows a highlight, scales the item and opens a quick-menu
 * popup built from the subclass's buttons and name.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Common.QuickMenu;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Rank
{
    public abstract class BasePVPRankRewardItem : MonoBehaviour
    {
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        protected PrefabPlaceholder prefabPlaceholder;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        protected RectTransform selectedImage;
        [SerializeField]
        protected float selectedScale;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        protected QuickMenuPopup moreInfoPopupPrefab;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        protected RectTransform itemContainer;

        protected PVPRankRewardInfoPanel RewardPanel;

        private QuickMenuPopup quickMenuPopup;

        /// <summary>
        /// Subclasses call this once their button exists; it subscribes to both the panel's
        /// selection event and the button's click.
        /// </summary>
        protected void Init(HopeButton item, PVPRankRewardInfoPanel rewardPanel)
        {
            RewardPanel = rewardPanel;
            RewardPanel.SelectionChanged += OnSelectionChanged;
            item.ButtonClicked += OnClick;
        }

        private void Select()
        {
            selectedImage.gameObject.SetActive(true);

            // A new popup is created on each selection.
            quickMenuPopup = Instantiate(moreInfoPopupPrefab);
            quickMenuPopup.Init(GetButtonsData(),
                0,
                GetItemName(),
                GetComponent<RectTransform>());

            // The popup's destroy callback runs Unselect, so the highlight and scale reset when
            // the popup goes away.
            quickMenuPopup.SetOnDestroyCallback(Unselect);

            // Only x and y are scaled; z stays 1.
            itemContainer.localScale = new Vector3(selectedScale, selectedScale, 1);
        }

        private void Unselect()
        {
            selectedImage.gameObject.SetActive(false);
            itemContainer.localScale = Vector3.one;
        }

        private void OnDestroy()
        {
            // Destroys a popup that is still open along with this item.
            if (quickMenuPopup != null)
            {
                Destroy(quickMenuPopup.gameObject);
            }
        }

        protected void OnSelectionChanged(BasePVPRankRewardItem rewardItem)
        {
            // Any argument other than this item, including null, unselects it.
            if (rewardItem != this)
            {
                Unselect();
            }
            else
            {
                Select();
            }
        }

        protected void OnClick()
        {
            if (RewardPanel.SelectedItem != this)
            {
                RewardPanel.SelectReward(this);
            }
            else
            {
                RewardPanel.SelectReward(null);
            }
        }

        protected abstract ButtonData[] GetButtonsData();

        protected abstract string GetItemName();
    }
}
