/*
 * Defines the kinds of sound ID and whether a weapon belongs to self or other.
 */
namespace TaltaTix.Hope.Sound
{
    public enum SoundIDsType
    {
        SimpleSound,
        ConditionalSound,
        RandomSound
    }

    public enum WeaponHolder
    {
        Self,
        Other
    }
}
