/*
 * Base for rank reward sections: subclasses fill rows through CreateRow and then call
 * CalculateHeight, which sizes the container from how many rows were made.
 */
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Rank
{
    public abstract class BasePVPRankRewardContainer: MonoBehaviour
    {
        [SerializeField]
        protected RectTransform containerRect;
        [SerializeField]
        protected int itemPerRow;
        [SerializeField]
        protected RectTransform rewardItemRowPrefab;
        [SerializeField]
        protected VerticalLayoutGroup layoutGroup;

        private int rowCount;

        public abstract void Init(PVPRank rankData, PVPRankRewardInfoPanel panel);

        public float TotalHeight { get; protected set; }

        public bool IsInitialized { get; protected set; }

        protected void CalculateHeight(RectTransform itemPrefabRect)
        {
            // Row count times item height plus spacing, minus the one gap after the last row, plus
            // vertical padding; padding 10 and 10 with 3 rows of 100 and spacing 5 gives 20 + 315
            // - 5 = 330.
            TotalHeight = layoutGroup.padding.top +
                layoutGroup.padding.bottom +
                rowCount * (itemPrefabRect.rect.height + layoutGroup.spacing) -
                layoutGroup.spacing;

            // Only the height changes; the current width is kept.
            containerRect.sizeDelta = new Vector2(containerRect.rect.width, TotalHeight);
        }

        protected GameObject CreateRow()
        {
            var row = Instantiate(rewardItemRowPrefab.gameObject, containerRect);
            // rowCount only grows here, so rows added any other way are left out of the height.
            rowCount++;
            return row;
        }
    }
}
