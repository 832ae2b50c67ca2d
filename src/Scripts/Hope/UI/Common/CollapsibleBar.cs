/*
 * Implements a clickable bar that slides its own RectTransform sideways by the width of its
 * content, to show or hide that content. A click reads collapseState and starts the
 * AnimateChangeState coroutine toward the opposite position. Clicks are ignored while that
 * coroutine runs. When the slide ends, the coroutine stores the new state and raises Expanded or
 * Collapsed. Awake subscribes handlers to those events that hide the content and set the arrow's
 * rotation.
 */
using System.Collections;
using TaltaTix.Sound;
using Sound = TaltaTix.Hope.Sound;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class CollapsibleBar : HopeButton
    {
        /// <summary>
        /// Slide duration in seconds and the divisor of the lerp fraction. At zero the animation
        /// loop never runs and the bar jumps straight to its destination.
        /// </summary>
        [SerializeField]
        private float collapseAnimationTime;
        
        [SerializeField]
        private CollapsibleSide collapseSide;
        
        /// <summary>
        /// Holds the state at rest. Collapsing means the bar is currently collapsed, so the next
        /// click expands it; Expanding means the next click collapses it.
        /// </summary>
        [SerializeField]
        [ReadOnly]
        private CollapsibleState collapseState;
        
        [SerializeField]
        [Tooltip("Set this to Expand and it will start with expand state. Please adjust UI accordingly")]
        private CollapsibleState defaultState;

        [SerializeField]
        private float arrowRotationDegreeCollapsed;

        [SerializeField]
        private float arrowRotationDegreeExpanded;
        
        [SerializeField]
        private Image arrow;
        
        [SerializeField]
        private RectTransform content;

        private RectTransform rectTransform;

        /// <summary>
        /// Set for the whole slide so that a second click cannot start another coroutine from a
        /// half-moved position.
        /// </summary>
        private bool isTransitioning = false;

        public event System.Action Expanded;
        public event System.Action Collapsed;

        public enum CollapsibleSide
        {
            Left,
            Right,
        }

        private enum CollapsibleState
        {
            Collapsing,
            Expanding,
        }

        /// <summary>
        /// Starts from defaultState without moving anything, so the scene layout must already match
        /// that state. The internal handlers are subscribed here, so they run before any handlers
        /// added later.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            rectTransform = GetComponent<RectTransform>();
            collapseState = defaultState;
            Collapsed += OnCollapsed;
            Expanded += OnExpanded;
        }

        protected override void OnClicked()
        {
            if (isTransitioning)
            {
                return;
            }

            switch (collapseState)
            {
                case CollapsibleState.Collapsing:
                    // The content is shown before expanding so it is visible while it slides in.
                    // It is hidden only after a collapse finishes, in OnCollapsed.
                    content.gameObject.SetActive(true);
                    Singleton<SoundManager>.Instance.Play(Sound.SoundIDs.SlideBarClose.Path, false);
                    StartCoroutine(AnimateChangeState(GetExpandDestination(), CollapsibleState.Expanding, Expanded));
                    break;
                case CollapsibleState.Expanding:
                    Singleton<SoundManager>.Instance.Play(Sound.SoundIDs.SlideBarOpen.Path, false);
                    StartCoroutine(AnimateChangeState(GetCollapseDestination(), CollapsibleState.Collapsing, Collapsed));
                    break;
            }
        }

        private void OnCollapsed()
        {
            content.gameObject.SetActive(false);
            SetArrowRotationDegree(arrowRotationDegreeCollapsed);
        }

        private void OnExpanded()
        {
            SetArrowRotationDegree(arrowRotationDegreeExpanded);
        }

        private void SetArrowRotationDegree(float degree)
        {
            if (arrow != null)
            {
                // Sets the world-space rotation, so the arrow gets this absolute Z angle whatever
                // its parents' rotation is.
                arrow.transform.eulerAngles = new Vector3(0, 0, degree);
            }
        }

        /// <summary>
        /// The lerp fraction (collapseAnimationTime + Time.time - finalTime) /
        /// collapseAnimationTime equals elapsed time divided by duration. For example, a 0.5 s
        /// slide started at 10 s has finalTime 10.5, so at 10.25 s the fraction is 0.5.
        /// </summary>
        private IEnumerator AnimateChangeState(Vector2 destination, CollapsibleState newState, System.Action callback)
        {
            isTransitioning = true;
            Vector2 startPosition = rectTransform.anchoredPosition;
            float finalTime = Time.time + collapseAnimationTime;
            while (Time.time < finalTime)
            {
                rectTransform.anchoredPosition = Vector2.Lerp(startPosition, destination, (collapseAnimationTime + Time.time - finalTime) / collapseAnimationTime);
                yield return null;
            }

            // The loop exits before the fraction reaches 1, so the final position is snapped here.
            rectTransform.anchoredPosition = destination;
            // State and flag are updated before the callback, so event handlers see the new state
            // and can accept clicks again.
            collapseState = newState;
            isTransitioning = false;
            callback?.Invoke();
        }

        /// <summary>
        /// Offsets from the current position at click time. With x = 100 and content width 300,
        /// Left collapses to -200 and Left expand then returns to 100; Right mirrors the signs.
        /// </summary>
        private Vector2 GetCollapseDestination()
        {
            switch (collapseSide)
            {
                case CollapsibleSide.Left:
                    return rectTransform.anchoredPosition - new Vector2(content.sizeDelta.x, 0);
                case CollapsibleSide.Right:
                    return rectTransform.anchoredPosition + new Vector2(content.sizeDelta.x, 0);
                default:
                    throw new System.NotImplementedException("This collapse side is not implemented yet " + collapseSide.ToString());
            }
        }

        private Vector2 GetExpandDestination()
        {
            switch (collapseSide)
            {
                case CollapsibleSide.Left:
                    return rectTransform.anchoredPosition + new Vector2(content.sizeDelta.x, 0);
                case CollapsibleSide.Right:
                    return rectTransform.anchoredPosition - new Vector2(content.sizeDelta.x, 0);
                default:
                    throw new System.NotImplementedException("This collapse side is not implemented yet " + collapseSide.ToString());
            }
        }
    }
}
