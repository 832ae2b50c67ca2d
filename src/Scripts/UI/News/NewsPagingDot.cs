/*
 * Drives a paging dot's Animator, setting its boolean selection parameter to the value passed in.
 */
namespace TaltaTix.Hope.UI.News
{
    using TaltaTix.Utilities.Inspector;
    using UnityEngine;

    public class NewsPagingDot : MonoBehaviour
    {
        private const string animationSelectParameter = "isSelected";

        [SerializeField] [NotNull] private Animator animator = default;

        public void SetIsSelected(bool isSelected)
        {
            animator.SetBool(animationSelectParameter, isSelected);
        }
    }
}
