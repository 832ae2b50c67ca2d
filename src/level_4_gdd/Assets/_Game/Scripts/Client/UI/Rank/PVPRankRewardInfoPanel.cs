/*
 * Reward section for one rank. It shows the soft-currency win reward, lets the card and equipment
 * containers fill themselves, shows the divider line only when both containers have content, and
 * adds up a height that the dialog uses to size its scroll content. It also tracks the selected
 * reward item and raises SelectionChanged only when that item changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.UserAuthentication;
using System;

namespace TaltaTix.Hope.UI.Rank
{
    public class PVPRankRewardInfoPanel : MonoBehaviour
    {
        public Action<BasePVPRankRewardItem> SelectionChanged;

        public float TotalHeight { get; private set; }

        public BasePVPRankRewardItem SelectedItem { get; private set; }

        [SerializeField]
        private RectTransform panelRect;

        [SerializeField]
        private Text rewardAmount;

        [SerializeField]
        private PVPRankCardRewardContainer cardContainer;

        [SerializeField]
        private PVPRankEquipmentRewardContainer equipmentContainer;

        [SerializeField]
        private VerticalLayoutGroup layoutGroup;

        [SerializeField]
        private GameObject line;

        [SerializeField]
        private int minSpacingCount;

        [SerializeField]
        private int maxSpacingCount;

        public void Init(PVPRank rankData)
        {
            rewardAmount.text = rankData.SoftCurrencyWinReward.ToString();

            // Both containers must be initialised before their IsInitialized flags and heights are
            // read below.
            cardContainer.Init(rankData, this);
            equipmentContainer.Init(rankData, this);

            // Line setup
            if (cardContainer.IsInitialized && equipmentContainer.IsInitialized)
            {
                line.SetActive(true);
            } else
            {
                line.SetActive(false);
            }
            
            CalculateHeight();
        }

        public void SelectReward(BasePVPRankRewardItem rewardItem)
        {
            // Selecting the item that is already selected, or null when nothing is selected,
            // raises no event.
            if (SelectedItem != rewardItem)
            {
                SelectedItem = rewardItem;
                SelectionChanged?.Invoke(rewardItem);
            }
        }

        private void CalculateHeight()
        {
            // Example: padding 20 top and 20 bottom, container heights 300 and 200, spacing 10 and
            // maxSpacingCount 3 give 20+20+300+200+30 = 570.
            var spacingCount = cardContainer.IsInitialized && equipmentContainer.IsInitialized ? maxSpacingCount : minSpacingCount;
            TotalHeight = layoutGroup.padding.top + layoutGroup.padding.bottom + cardContainer.TotalHeight + equipmentContainer.TotalHeight + layoutGroup.spacing * spacingCount;
            panelRect.sizeDelta = new Vector2(panelRect.sizeDelta.x, TotalHeight);
        }
    }
}
