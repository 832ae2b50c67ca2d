/*
 * Face preset option list that shows only the presets for one gender. Start visibility comes from
 * IsActiveOnStart, and SetGenderFilter later changes which presets are visible. After the toggles
 * are built, each one gets selected and unselected sprites from the serialized arrays, indexed
 * separately for male and female presets.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class CharacterShopFacePresetToggleHolder : BaseCharacterCustomization
    {
        [SerializeField]
        private Sprite[] selectedSprite;
        
        [SerializeField]
        private Sprite[] unSelectedSprite;

        /// <summary>
        /// Records the gender most recently applied, so SetGenderFilter can tell whether the filter
        /// actually changed.
        /// </summary>
        private bool IsFilterMale;
        protected override string GetCurrentID()
        {
            return CurrentPlayer.Profile.FacePreset;
        }

        protected override CharacterCustomizationSlot GetSlot()
        {
            return CharacterCustomizationSlot.FacePreset;
        }

        /// <summary>
        /// Shows only the matching presets and turns every toggle off; only when the gender differs
        /// from the last one does it turn on the first visible match. Switching from male to female
        /// selects the first female preset, while a second call with female leaves all toggles off.
        /// </summary>
        public void SetGenderFilter(bool isMale)
        {
            bool isFirstTime = false;
            foreach ( var item in items)
            {
                var isActive = isMale ? item.Data.IsForMale() : item.Data.IsForFemale();
                item.gameObject.SetActive(isActive);
                item.isOn = false;
                if (!isFirstTime && isActive && IsFilterMale != isMale)
                {
                    item.isOn = true;
                    isFirstTime = true;
                }
            }

            IsFilterMale = isMale;
        }

        private void SetTogglesImage()
        {
            // Separate counters let the Nth male preset and the Nth female preset share sprite
            // index N, so each array needs as many entries as the larger group. Any preset that is
            // not for males uses the female counter.
            var maleIndex = 0;
            var femaleIndex = 0;
            foreach (var item in items)
            {
                if (item.Data.IsForMale())
                {
                    var hairStyleCharacterCustomizationToggle = item as HairStyleCharacterCustomizationToggle;
                    hairStyleCharacterCustomizationToggle.SetSelectedImage(selectedSprite[maleIndex]);
                    hairStyleCharacterCustomizationToggle.SetUnSelectImage(unSelectedSprite[maleIndex]);
                    maleIndex++;
                }
                else
                {
                    var hairStyleCharacterCustomizationToggle = item as HairStyleCharacterCustomizationToggle;
                    hairStyleCharacterCustomizationToggle.SetSelectedImage(selectedSprite[femaleIndex]);
                    hairStyleCharacterCustomizationToggle.SetUnSelectImage(unSelectedSprite[femaleIndex]);
                    femaleIndex++;
                }
            }
        }
        protected override void Start()
        {
            base.Start();
            IsFilterMale = CurrentPlayer.Profile.IsMale();
            SetTogglesImage();
        }

        protected override bool IsActiveOnStart(GameDataCharacterCustomization customizationData)
        {
            return CurrentPlayer.Profile.IsMale() == customizationData.IsForMale();
        }

        protected override float CalculateWidth(int index, int maxIndex)
        {
            // Integer halving of both values before the base calculation, so index 5 of max 9
            // becomes 2 of 4.
            return base.CalculateWidth(index/2, maxIndex/2);
        }
    }
}
