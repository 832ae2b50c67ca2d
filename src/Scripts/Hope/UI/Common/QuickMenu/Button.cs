/*
 * Defines quick-menu button alignments and button types, including disabled and cancel variants.
 */
namespace TaltaTix.Hope.UI.Common.QuickMenu
{
    public enum Alignment
    {
        Left,
        Middle,
        Right
    }

    public enum ButtonType
    {
        Normal,
        Special,
        Disabled,
        Cancel
    }
}
