/*
 * Builds the equipment part of a rank's reward section by placing one reward item per equipment
 * for that rank in rows of at most itemPerRow. When the rank has no equipment, it hides itself and
 * leaves IsInitialized false, which the reward panel checks when deciding on its divider line and
 * its spacing.
 */
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Rank
{
    public class PVPRankEquipmentRewardContainer : BasePVPRankRewardContainer
    {
        [SerializeField]
        private PVPRankEquipmentRewardItem rewardItemPrefab;

        public override void Init(PVPRank rankData, PVPRankRewardInfoPanel rewardPanel)
        {
            var equipmentData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataEquipmentsByRank(rankData.Rank);
            if (equipmentData.Count <= 0)
            {
                IsInitialized = false;
                gameObject.SetActive(false);
                return;
            }

            var currentRow = CreateRow();
            var itemCounter = 0;
            foreach(var equipment in equipmentData) 
            {
                // A new row starts once the current one holds itemPerRow items; with 3 per row, 7
                // items fill rows of 3, 3 and 1.
                if (itemCounter >= itemPerRow)
                {
                    currentRow = CreateRow();
                    itemCounter = 0;
                }

                var rewardItem = Instantiate(rewardItemPrefab, currentRow.transform);
                rewardItem.Init(equipment, rewardPanel);

                itemCounter++;
            }
            
            IsInitialized = true;

            // Height is worked out only after every row exists, using the prefab's rect as the
            // item size.
            CalculateHeight(rewardItemPrefab.GetComponent<RectTransform>());
        }
    }
}
