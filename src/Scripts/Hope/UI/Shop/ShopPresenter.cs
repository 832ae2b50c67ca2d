/*
 * Lists the shop panels, from weapons and skills to bank, emotes, character and promotion.
 */
namespace TaltaTix.Hope.UI.Shop
{
    public enum ShopPanelType
    {
        Weapon,
        Skill,
        Bank,
        Emotes,
        Character,
        Promotion
    }
}
