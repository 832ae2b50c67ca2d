/*
 * Hair color option list that reads the current choice from the player profile and, after the base
 * Start has built the toggles, tints each toggle with its option's color.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class CharacterShopHairColorHolder : BaseCharacterCustomization
    {
        protected override string GetCurrentID()
        {
            return CurrentPlayer.Profile.HairColor;
        }

        protected override CharacterCustomizationSlot GetSlot()
        {
            return CharacterCustomizationSlot.HairColor;
        }

        protected override void Start()
        {
            base.Start();
            SetToggleImageColor();
        }
    }
}
