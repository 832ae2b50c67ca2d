/*
 * Names four UI alignment sides, left, right, top and bottom, numbered 0 to 3.
 */
namespace TaltaTix.UI
{
    public enum UIAlignment
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
