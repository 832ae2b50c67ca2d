/*
 * Skin-color selector for the character shop: gives the shared customization base the profile's
 * current SkinColor ID and the SkinColor slot, then tints its toggle images after the base Start.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Shop
{
    public class CharacterShopSkinColorHolder : BaseCharacterCustomization
    {
        protected override string GetCurrentID()
        {
            return CurrentPlayer.Profile.SkinColor;
        }

        protected override CharacterCustomizationSlot GetSlot()
        {
            return CharacterCustomizationSlot.SkinColor;
        }

        protected override void Start()
        {
            base.Start();
            SetToggleImageColor();
        }
    }
}
