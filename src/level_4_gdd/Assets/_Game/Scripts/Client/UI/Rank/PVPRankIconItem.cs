/*
 * One icon in the horizontal rank strip. Init fills in the name, the required rating and the
 * sprites, sets the unselected look, and subscribes to the panel's SelectedRankChanged. When the
 * panel picks a rank, every icon then switches itself between selected (enabled sprite, scaled up,
 * aura on, rank background set, not clickable) and unselected. Clicks go to the panel through
 * Selected, and the panel drives the current-ranking glow separately.
 */
using TaltaTix.Hope.UI.BackgroundsManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Rank
{
    public class PVPRankIconItem : HopeButton
    {
        /// <summary>
        /// Raised with this item when its button is clicked; the panel handles it by scrolling to
        /// the item.
        /// </summary>
        public System.Action<PVPRankIconItem> Selected;

        public PVPRank PVPRankData { get; private set; }

        [SerializeField]
        private Image rankIcon;

        [SerializeField]
        private RectTransform rankIconHolder;

        [SerializeField]
        private Text rankName;

        [SerializeField]
        private Text rankRequired;

        [SerializeField]
        private GameObject currentRankGlow;

        [SerializeField]
        private RectTransform rect;

        [SerializeField]
        private Image auraImage;

        public RectTransform Rect => rect;

        [SerializeField]
        private float selectedRankScaleValue;

        private Sprite iconEnableSprite;

        private Sprite iconDisableSprite;

        private PVPRankIconPanel iconPanel;

        /// <summary>
        /// Each call adds the click and selection handlers again, so it is called once per item.
        /// </summary>
        public void Init(PVPRank pvpRankData, PVPRankIconPanel rankIconPanel)
        {
            PVPRankData = pvpRankData;

            iconEnableSprite = pvpRankData.GetRankSprite();
            iconDisableSprite = pvpRankData.GetRankDisableSprite();

            auraImage.sprite = pvpRankData.GetIconRankAuraSprite();

            // Icons start with the disabled sprite and change only when the panel reports a
            // selection.
            rankIcon.sprite = iconDisableSprite;
            rankName.text = pvpRankData.RankName;
            rankRequired.text = pvpRankData.PVPRatingRequire.ToString();
            currentRankGlow.SetActive(false);
            auraImage.gameObject.SetActive(false);

            interactable = true;

            ButtonClicked += OnButtonClicked;

            iconPanel = rankIconPanel;

            rankIconPanel.SelectedRankChanged += OnSelectedRankChange;
        }

        public void SelectCurrentRanking()
        {
            currentRankGlow.SetActive(true);
        }

        public void UnselectCurrentRanking()
        {
            currentRankGlow.SetActive(false);
        }

        private void Select()
        {
            rankIcon.sprite = iconEnableSprite;
            // The scale is applied to the holder on x and y only; Unselect restores it to one.
            rankIconHolder.localScale = new Vector3(selectedRankScaleValue, selectedRankScaleValue, 1f);
            auraImage.gameObject.SetActive(true);
            Singleton<UIBackgroundsManager>.Instance.SetRankInfoBackground(PVPRankData.Scene.ToString());
            // Turning off interaction stops the already selected rank from being clicked and
            // scrolled to again.
            interactable = false;
        }

        private void Unselect()
        {
            rankIcon.sprite = iconDisableSprite;
            rankIconHolder.localScale = Vector3.one;
            auraImage.gameObject.SetActive(false);
            interactable = true;
        }

        private void OnSelectedRankChange(PVPRank rankData)
        {
            // Compares Rank numbers rather than references, so any PVPRank carrying the same Rank
            // selects this icon.
            if (PVPRankData.Rank == rankData.Rank)
            {
                Select();
            } else
            {
                Unselect();
            }
        }

        private void OnButtonClicked()
        {
            Selected?.Invoke(this);
        }
        protected override void OnDestroy()
        {
            // iconPanel is set only in Init, so an icon destroyed before Init has nothing to
            // unsubscribe.
            if (iconPanel != null)
            {
                iconPanel.SelectedRankChanged -= OnSelectedRankChange;
            }
        }
    }
}
