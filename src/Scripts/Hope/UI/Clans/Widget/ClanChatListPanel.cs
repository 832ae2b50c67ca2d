/*
 * Defines chat alignments (left, middle, right and stretch) with implicit values 0 to 3.
 */
namespace TaltaTix.Hope.UI.Clans
{
    public enum ChatAlignment
    {
        Left,
        Middle,
        Right,
        Stretch,
    }
}
