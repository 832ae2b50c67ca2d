/*
 * Shows a row of star buttons as a rating picker. Init sets every star empty and hooks each
 * button's click. A click clears all stars and then fills stars from the start of the array up to
 * the clicked entry's NumberOfStar.
 */
using System;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Settings
{
    public class RateUsStarController : MonoBehaviour
    {
        /// <summary>
        /// Pairs a button with the rating it stands for. Both are set in the inspector.
        /// </summary>
        [Serializable]
        public struct StarButton
        {
            public HopeButton Button;
            public int NumberOfStar;
        }

        [SerializeField]
        [NotNull]
        private Sprite emptyStar;

        [SerializeField]
        [NotNull]
        private Sprite fullStar;

        [SerializeField]
        private StarButton[] starButtons;

        public void Init()
        {
            SetupButtonActions();
        }

        private void SetupButtonActions()
        {
            foreach (var starButton in starButtons)
            {
                starButton.Button.image.sprite = emptyStar;
                // The lambda captures the foreach variable. Each iteration gets its own copy, so
                // every button reports its own NumberOfStar.
                starButton.Button.ButtonClicked += () => DisplayStar(starButton.Button, starButton.NumberOfStar);
            }
        }

        /// <summary>
        /// Fills by array index, so the array must be in visual order and NumberOfStar must not
        /// exceed its length, or the loop goes out of range. With five stars, clicking the entry
        /// with NumberOfStar 3 resets all five and fills indices 0, 1 and 2.
        /// </summary>
        private void DisplayStar(HopeButton starButton, int stars)
        {
            ResetToEmptySprite();
            for (int i = 0; i < stars; i++)
            {
                starButtons[i].Button.image.sprite = fullStar;
            }
        }

        private void ResetToEmptySprite()
        {
            foreach (var starButton in starButtons)
            {
                starButton.Button.image.sprite = emptyStar;
            }
        }
    }
}
