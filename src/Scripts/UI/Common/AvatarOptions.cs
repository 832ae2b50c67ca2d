// How AvatarManager dresses an avatar it creates.
namespace TaltaTix.Hope.Avatar
{
    public class AvatarOptions
    {
        public static readonly AvatarOptions Default = new AvatarOptions();

        // Armor pieces are put on (a minion fights without them); the weapon always is.
        public bool CreateArmor = true;
    }
}
