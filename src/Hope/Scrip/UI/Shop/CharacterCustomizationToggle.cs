/*
 * Toggle type for customization options that adds nothing to its generic base.
 */
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class CharacterCustomizationToggle : BaseTAToggleWithEvent<GameDataCharacterCustomization>
    {
    }
}
