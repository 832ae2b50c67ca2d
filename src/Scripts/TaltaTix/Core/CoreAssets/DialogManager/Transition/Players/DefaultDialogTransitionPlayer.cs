/*
 * Default player that starts the showing and hiding groups together, so dialogs appear and
 * disappear in parallel, and finishes when both groups have ended.
 */
using System.Collections;
using System.Collections.Generic;


namespace TaltaTix.Dialog.Transition.Players
{
    public class DefaultDialogTransitionPlayer : DialogTransitionPlayer
    {
        public DefaultDialogTransitionPlayer()
        {

        }
        public override IEnumerator PlayTransition(IEnumerable<BaseDialog> showingDialogs, IEnumerable<BaseDialog> hidingDialogs)
        {
            yield return StartCoroutines(PlayDialogTransitions(showingDialogs), PlayDialogTransitions(hidingDialogs));
        }
    }
}
