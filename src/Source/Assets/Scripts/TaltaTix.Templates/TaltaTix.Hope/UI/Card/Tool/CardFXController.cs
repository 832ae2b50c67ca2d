/*
 * Sets a card's shader and image tints for visual effects. Init must store the card Image before
 * SetAura or SetShinyAmount, which assert it is set. SetAura gives the card its own copy of the
 * material, so later SetShinyAmount calls change only that copy. SetRarity tints two separate
 * lists of images, the second encoding the rarity in its red channel.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Utilities {
    public class CardFXController : MonoBehaviour
    {
        [SerializeField] private List<GameObject> vFXList;

        private const string shinyColor = "_shinyColor";
        private const string glitterAmount = "_glitterAmount";
        private const string glitterColor = "_glitterColor";
        private const string glitterTilling = "_glitterTilling";
        private const string shinyAmount = "_shinyAmount";

        private Image cardImage;

        public List<Image> FxsList;
        public List<Image> FxsWithRampsList;

        public void Init(Image cardImage)
        {
            this.cardImage = cardImage;
        }

        public void SetAura(CardUIAuraConfig auraConfig)
        {
            Debug.Assert(cardImage != null, "CardImage cannot be null");
            // Each call clones the current material so other images sharing it keep their values.
            Material mat = Instantiate(cardImage.material);
            mat.SetColor(shinyColor, auraConfig.ShinyColor);
            mat.SetColor(glitterColor, auraConfig.GlitterColor);
            mat.SetFloat(glitterTilling, auraConfig.GlitterTilling);
            mat.SetInt(glitterAmount, auraConfig.GlitterAmout);
            cardImage.material = mat;
        }

        public void SetShinyAmount(float amount)
        {
            Debug.Assert(cardImage != null, "CardImage cannot be null");
            // Stored inverted: an amount of 0.25 writes 0.75.
            cardImage.material.SetFloat(shinyAmount, 1.0f - amount);
        }

        public void SetRewardCardHolderVFX(bool visible)
        {
            if (vFXList.Count == 0) return;
            foreach (var obj in vFXList)
                obj.SetActive(visible);
        }

        public void SetRarity(Rarity rarity)
        {
            foreach (var fx in FxsList)
            {
                Color c = rarity.GetColor(false);
                // Colour comes from the rarity; alpha is random between 0.7 and 1 for each image.
                fx.color = new Color(c.r,c.g,c.b,Random.Range(0.7f,1f));
            }
            foreach (var fx in FxsWithRampsList)
            {
                // Red rises with RarityLevel: level 2 gives 2 × 0.0625 + 0.03125 = 0.15625 before
                // the power; green and blue are random for each image.
                fx.color = new Color(Mathf.Pow(rarity.RarityLevel * 0.0625f + 0.03125f, 0.454545f), rnd(), rnd(), 1);
            }
        }

        private float rnd()
        {
            return Random.Range(0f,1f);
        }
    }
}
