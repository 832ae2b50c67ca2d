/*
 * Holds dialog tag constants; Clan is the only one defined.
 */
namespace TaltaTix.Hope.UI
{
    public static class DialogTags
    {
        public const string Clan = "Clan";
    }
}
