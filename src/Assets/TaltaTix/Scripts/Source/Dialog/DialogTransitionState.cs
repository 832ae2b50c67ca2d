/*
 * A dialog's transition: none under way, being shown, or being closed.
 */
namespace TaltaTix.Dialog
{
    public enum DialogTransitionState
    {
        None,
        Showing,
        Closing
    }
}
