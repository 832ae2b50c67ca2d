/*
 * Applies rarity visuals to an equipment holder: frame and level-frame sprites chosen by size,
 * randomised tints and sizes for effect images, and the enhanced VFX objects.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class EquipmentHolderStyle : MonoBehaviour
    {
        [SerializeField]
        private EquipmentUIConfig uiConfig;

        [SerializeField]
        private bool isLargeSize;

        [SerializeField]
        private Image frame;

        [SerializeField]
        private Image levelFrame;

        [SerializeField]
        private List<GameObject> vFXList;

        public List<Image> FxsList;
        public List<Image> FxsWithRampsList;
        public List<Image> FxsScaleRanomized;
        public Vector2 FxRandomScaleMagnitude;

        public void SetRarity(Rarity rarity, bool isEnhanced)
        {
            EquipmentUIConfig.UIConfig config = uiConfig.GetEquipmentUIConfigByRarity(rarity);
            frame.sprite = isLargeSize ? config.BigFrameSprite : config.FrameSprite;
            levelFrame.sprite = isLargeSize ? uiConfig.BigLevelFrameSprite : uiConfig.LevelFrameSprite;

            foreach (var item in FxsList)
            {
                // Each image gets the rarity color with its own random alpha.
                Color color = rarity.GetColor();
                item.color = new Color(color.r, color.g, color.b, Random.Range(0.0f, 1.0f));
            }

            foreach (var item in FxsWithRampsList)
            {
                // Red places the rarity level at the middle of a band 0.0625 wide, raised to the
                // power 1/2.2, so level 2 gives 0.15625, about 0.43. Green is random.
                item.color = new Color(Mathf.Pow(rarity.RarityLevel * 0.0625f + 0.03125f, 1f / 2.2f), rnd(), 1, 1);
            }

            foreach (var item in FxsScaleRanomized)
            {
                // Each axis shrinks or grows by up to its magnitude. Because the change is
                // subtracted from the current size, repeated calls add up.
                item.rectTransform.sizeDelta -= Vector2.Scale(rndOneMinusOne(), FxRandomScaleMagnitude);
            }


            SetEquipmentVFX(isEnhanced);
        }

        float rnd() { return Random.Range(0.0f, 1.0f); }
        Vector2 rndOneMinusOne() { return new Vector2(Random.Range(-1f, 1.0f), Random.Range(-1f, 1.0f)); }

        /// <summary>
        /// Toggles every VFX object; SetRarity calls this with the enhanced flag.
        /// </summary>
        public void SetEquipmentVFX(bool visible)
        {
            if (vFXList.Count == 0)
            {
                return;
            }

            foreach (var item in vFXList)
            {
                item.SetActive(visible);
            }
        }
    }
}
