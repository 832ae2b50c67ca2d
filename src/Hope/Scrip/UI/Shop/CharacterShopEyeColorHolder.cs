/*
 * Eye color option list that reads the current choice from the player profile and, after the base
 * Start has built the toggles, tints each toggle with its option's color.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class CharacterShopEyeColorHolder : BaseCharacterCustomization
    {
        protected override string GetCurrentID()
        {
            return CurrentPlayer.Profile.EyeColor;
        }

        protected override CharacterCustomizationSlot GetSlot()
        {
            return CharacterCustomizationSlot.EyeColor;
        }

        protected override void Start()
        {
            base.Start();
            SetToggleImageColor();
        }
    }
}
