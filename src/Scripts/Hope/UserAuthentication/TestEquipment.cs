/*
 * Defines equipment materials starting at zero and slot types starting at one, so
 * default(EquipmentSlotType) matches no named slot.
 */
namespace TaltaTix.Hope.UserAuthentication
{
    public enum EquipmentMaterial
    {
        Metal = 0,
        Leather = 1,
        Bone = 2,
        Tech = 3
    }

    public enum EquipmentSlotType
    {
        Helmet = 1,
        WaistArmor = 2,
        ArmArmor = 3,
        HipArmor = 4,
        FootArmor = 5,
        Weapon = 6
    }
}
