/*
 * Fills a rank's reward section with one card item for each card tied to that rank, wrapping them
 * into rows of itemPerRow, then sizes the container from the row count. A rank with no cards hides
 * the section and leaves IsInitialized false.
 */
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI.CardManagement;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Rank
{
    public class PVPRankCardRewardContainer: BasePVPRankRewardContainer
    {
        [SerializeField]
        private PVPRankCardRewardItem rewardItemPrefab;

        public override void Init(PVPRank rankData, PVPRankRewardInfoPanel rewardPanel)
        {
            var cards = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCardsByRank(rankData.Rank);
            if (cards.Length <= 0)
            {
                IsInitialized = false;
                gameObject.SetActive(false);
                return;
            }

            var row = CreateRow();
            int rewardCount = 0;
            foreach (var card in cards)
            {
                // Starts a new row when the current one is full; with itemPerRow 3 and 7 cards
                // this gives rows of 3, 3 and 1.
                if (rewardCount >= itemPerRow)
                {
                    row = CreateRow();
                    rewardCount = 0;
                }

                var rewardItem = Instantiate(rewardItemPrefab, row.transform);
                rewardItem.Init(card, rewardPanel);
                rewardCount++;
            }

            IsInitialized = true;
            // Height is taken from the prefab's rect, so every item is sized as if it shared that
            // height.
            CalculateHeight(rewardItemPrefab.GetComponent<RectTransform>());
        }
    }
}
