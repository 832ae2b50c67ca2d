/*
 * Keeps a coroutine waiting until animator layer 0 is out of any transition and its current
 * state's normalized time reaches 1, meaning one full play of that state.
 */
using UnityEngine;

namespace TaltaTix.Utilities
{
    public class WaitAnimationEnd : CustomYieldInstruction
    {
        const int animationLayer = 0;
        Animator animator;

        public WaitAnimationEnd(Animator animator)
        {
            this.animator = animator;
            // Logs an assertion if the state has already finished when the wait is created.
            Debug.Assert(keepWaiting, "Animation is not playing");
        }

        public override bool keepWaiting
        {
            get
            {
                bool result = false;
                if (!animator.IsInTransition(animationLayer))
                {
                    result = animator.GetCurrentAnimatorStateInfo(animationLayer).normalizedTime >= 1.0f;
                }
                return !result;
            }
        }
    }
}
