/*
 * Lists three equipment stat kinds, Health, Atk and Def, with implicit values 0 to 2.
 */
namespace TaltaTix.Hope.UI.Common
{
    public enum EquipmentStatType
    {
        Health,
        Atk,
        Def,
    }
}
