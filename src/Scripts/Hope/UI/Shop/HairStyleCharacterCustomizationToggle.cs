/*
 * Customization toggle for hair styles that lets code set the sprite shown in the selected state
 * and the one shown when unselected, on two serialized images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{    
    public class HairStyleCharacterCustomizationToggle : CharacterCustomizationToggle
    {
        [SerializeField]
        private Image selectedImage;
        [SerializeField]
        private Image unSelectImage;

        public void SetSelectedImage(Sprite sprite)
        {
            selectedImage.sprite = sprite;
        }
        public void SetUnSelectImage(Sprite sprite)
        {
            unSelectImage.sprite = sprite;
        }
    }
}
