using TaltaTix.Hope.UI.Transition;
using UnityEngine;

namespace TaltaTix.Hope.UI
{
    /// <summary>
    /// reference for hope dialog consumed by hope dialog logic.
    /// </summary>
    public class DialogReferenceHolder : MonoBehaviour
    {
        /// <summary>
        /// HopeDialogTransitionPlayer reads this from the DialogManager object, so the holder must
        /// sit on that GameObject.
        /// </summary>
        [SerializeField] private TransitionOverlay transitionOverlay;

        public Animator FullscreenFXAnimator;

        public TransitionOverlay TransitionOverlay
        {
            get
            {
                return transitionOverlay;
            }
        }
    }
}
