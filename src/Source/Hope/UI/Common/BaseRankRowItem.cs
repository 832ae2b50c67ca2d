/*
 * Pooled row base that draws a rank. The config supplies a background and, for some ranks, an
 * order sprite. With a sprite the rank icon shows; otherwise the rank number is shown as text. A
 * separate frame marks the current user's row.
 */
using TaltaTix.Pooling;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Localization;

namespace TaltaTix.Hope.UI.Common
{
    public class BaseRankRowItem : PoolObject
    {
        [SerializeField] [NotNull] private Image rankIcon;
        [SerializeField] [NotNull] private Text rankText;
        [SerializeField] [NotNull] private Image bgImage;
        [SerializeField] [NotNull] private GameObject currentUserFrame;
        [SerializeField] [NotNull] private RankRowUIConfig config;

        public void SetCurrentFrame(bool isCurrentUser)
        {
            currentUserFrame.SetActive(isCurrentUser);
        }

        public void SetupByRank(int rank)
        {
            var rowData = config.GetRowBackgroundByRank(rank);
            SetBG(rowData.bgSprite);
            // When the config returns no order sprite, the number is shown instead, so rank 12
            // would display "12".
            if (rowData.orderSprite != null)
                SetRank(rowData.orderSprite);
            else
                SetRank(rank);
        }
        
        private void SetBG(Sprite bgSpr)
        {
            bgImage.sprite = bgSpr;
        }

        private void SetRank(int rank)
        {
            rankText.gameObject.SetActive(true);
            rankIcon.gameObject.SetActive(false);
            rankText.text = rank.ToString();
        }

        private void SetRank(Sprite rankSpr)
        {
            rankText.gameObject.SetActive(false);
            rankIcon.gameObject.SetActive(true);
            rankIcon.sprite = rankSpr;

        }
    }
}
