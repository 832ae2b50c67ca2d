// Missing from the first commit: the transition state names MatchHistoryDialog compares BaseDialog.TransitionState
// with. A dialog going out of sight is in BaseDialog's Closing transition.
using TaltaTix.Dialog;

namespace TaltaTix.Hope.UI.MatchHistory
{
    public static class TransitionStates
    {
        public const DialogTransitionState Hidden = DialogTransitionState.Closing;
    }
}
