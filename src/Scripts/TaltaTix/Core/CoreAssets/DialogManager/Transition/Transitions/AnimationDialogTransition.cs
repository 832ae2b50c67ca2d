/*
 * DialogTransition that plays a named Animator state from its start on layer 0 for show or hide,
 * then waits for that state's length in seconds.
 */
using System.Collections;
using UnityEngine;

namespace TaltaTix.Dialog.Transition
{
    public class AnimationDialogTransition : DialogTransition
    {
        [SerializeField] private Animator animator;
        [SerializeField] private string showAnimation;
        [SerializeField] private string hideAnimation;

        public AnimationDialogTransition()
        {
        }

        public override IEnumerator Hide()
        {
            yield return StartCoroutine(PlayAnimation(hideAnimation));
        }

        public override IEnumerator Show()
        {
            yield return StartCoroutine(PlayAnimation(showAnimation));
        }

        private IEnumerator PlayAnimation(string animation)
        {
            animator.Play(animation, 0, 0);
            // Waits one frame so the Animator has switched to the requested state; reading the
            // state info at once would report the previous state's length.
            yield return null;
            var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            var duration = stateInfo.length;
            yield return new WaitForSeconds(duration);
        }
    }
}
