/*
 * A full-screen image that fades in and out around dialog transitions through a DialogTransition.
 * ShowOverlay and HideOverlay wait for any running show or hide to finish, skip if the overlay is
 * already in the target state, and block raycasts while it is visible. IsLocked is a flag that
 * callers toggle with Lock and Unlock, and SetColor picks white or black.
 */
using TaltaTix.Dialog.Transition;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Transition
{
    public class TransitionOverlay : MonoBehaviour
    {
        [SerializeField] private Image image;

        [SerializeField] private DialogTransition transition;

        /// <summary>
        /// True while a show or hide animation runs. The next show or hide waits until it is
        /// cleared.
        /// </summary>
        private bool playing;

        private Color blackOverlay = Color.black;
        private Color whiteOverlay = Color.white;

        public bool IsLocked { get; private set; }
        
        public bool IsVisible { get; private set; }

        public void SetColor(bool isSpecialTransition)
        {
            image.color = isSpecialTransition ? whiteOverlay : blackOverlay;
        }

        public void Lock()
        {
            // Lock and Unlock must alternate, and the assertions report a second Lock or Unlock in
            // a row.
            Debug.Assert(!IsLocked, "Overlay is already locked!");
            IsLocked = true;
        }
        
        public void Unlock()
        {
            Debug.Assert(IsLocked, "Overlay is not locked!");
            IsLocked = false;
        }

        public IEnumerator ShowOverlay()
        {
            // Waiting here makes overlapping calls run one after another. For example, a hide
            // requested during a show starts only once the show has finished.
            yield return new WaitUntil(() => !playing);

            Debug.AssertFormat(!IsVisible, "Overlay is already visible, visible: {0}", IsVisible, playing);

            if (IsVisible)
            {
                yield break;
            }

            // IsVisible is set before the animation, so a show that was waiting behind this one
            // sees the overlay as visible and stops early.
            IsVisible = true;
            playing = true;
            // Raycasts are blocked before the fade-in and unblocked only after the fade-out, so
            // input stays blocked for the whole time the overlay is up.
            image.raycastTarget = true;
            yield return StartCoroutine(transition.Show());
            playing = false;
            yield return null;
        }

        public IEnumerator HideOverlay()
        {
            yield return new WaitUntil(() => !playing);

            Debug.AssertFormat(IsVisible, "Overlay is not visible, visible: {0}", IsVisible, playing);

            if (!IsVisible)
            {
                yield break;
            }

            IsVisible = false;
            playing = true;
            yield return StartCoroutine(transition.Hide());
            image.raycastTarget = false;
            playing = false;
            yield return null;
        }

        private void Awake()
        {
            image.raycastTarget = false;
        }

        private void OnEnable()
        {
            // Disabling the object stops its coroutines and can leave playing set, so it is reset
            // here to keep later calls from waiting forever. Raycast blocking is restored to match
            // visibility.
            playing = false;
            image.raycastTarget = IsVisible;
        }
    }
}
