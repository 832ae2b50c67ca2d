/*
 * Immutable description of one preset: its ID, its weapon type and its sequence among that weapon
 * type's presets, which ActivePresetManager matches against the active sequence.
 */
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.PresetManagement
{
    public class PresetInfo
    {
        public readonly int ID;
        public readonly WeaponType WeaponType;
        public readonly int Sequence;

        public PresetInfo(int id, WeaponType weaponType, int sequence)
        {
            ID = id;
            WeaponType = weaponType;
            Sequence = sequence;
        }
    }
}
