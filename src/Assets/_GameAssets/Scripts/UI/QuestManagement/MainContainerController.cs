/*
 * A view for one quest slot panel. It exposes setters for the slot's texts, background and
 * searching-time slider, and toggles between pairs of sub-objects. It keeps no quest state;
 * callers push every value in. Switching the container display always hides the timer bar. The
 * next progress update that finds the bar inactive brings it back.
 */
using System;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.QuestManagement
{
    public class MainContainerController : MonoBehaviour
    {
        [SerializeField]
        [NotNull]
        private RectTransform
            activeQuestContainer;

        [SerializeField]
        [NotNull]
        private RectTransform
            inactivteQuestContainer;

        [SerializeField]
        [NotNull]
        private Image
            backgroundImage;

        [SerializeField]
        [NotNull]
        private Text
            titleText;

        [SerializeField]
        [NotNull]
        private Text
            waitingText;

        [SerializeField]
        [NotNull]
        private Text
            expAmountText;

        [SerializeField]
        [NotNull]
        private Text
            expText;

        [SerializeField]
        [NotNull]
        private Text
            descriptionText;

        [SerializeField]
        [NotNull]
        private Text
            searchingTimeText;

        [SerializeField]
        [NotNull]
        private Slider
            searchingTimeSlider;

        /// <summary>
        /// Shows exactly one of the active and inactive containers and hides the timer bar, which
        /// SetSearchingTimeProgress later re-enables.
        /// </summary>
        public void DisplayQuestContainer(bool display)
        {
            activeQuestContainer.gameObject.SetActive(display);
            inactivteQuestContainer.gameObject.SetActive(!display);
            DisplayTimerBar(false);
        }

        public void SetBackgroundImage(Sprite sprite)
        {
            backgroundImage.sprite = sprite;
        }

        public void SetTitleText(string text)
        {
            titleText.text = text;
        }

        public void SetWaitingText(string text)
        {
            waitingText.text = text;
        }

        /// <summary>
        /// The title and waiting texts are mutually exclusive: one is shown whenever the other is
        /// hidden.
        /// </summary>
        public void DisplayTitleText(bool display)
        {
            titleText.gameObject.SetActive(display);
            waitingText.gameObject.SetActive(!display);
        }

        public void SetDescriptionText(string text)
        {
            descriptionText.text = text;
        }

        public void SetEXPAmountText(int xp)
        {
            expAmountText.text = xp.ToString();
        }

        public void SetEXPText(string text)
        {
            expText.text = text;
        }

        /// <summary>
        /// The flag is inverted: true deactivates this whole panel's GameObject, and false
        /// activates it.
        /// </summary>
        public void HideQuestElementPanel(bool hide)
        {
            gameObject.SetActive(!hide);
        }

        public void SetSearchingTimeProgress(float value)
        {
            searchingTimeSlider.value = value;

            // activeInHierarchy is also false when a parent is inactive, so the slider object is
            // reactivated in that case too. It becomes visible once its parents are active.
            if (!searchingTimeSlider.gameObject.activeInHierarchy)
            {
                DisplayTimerBar(true);
            }
        }

        /// <summary>
        /// Passes Second..Second as the component range when displayOnlySecond is set, and
        /// Hour..Minute otherwise. How the span is rendered within that range is up to
        /// TimeFormat.Format.
        /// </summary>
        public void SetSearchingTimeText(TimeSpan timeLeft, bool displayOnlySecond)
        {
            searchingTimeText.text =
                displayOnlySecond
                    ? TimeFormat.Format(timeLeft, TimeFormat.Component.Second, TimeFormat.Component.Second)
                    : TimeFormat.Format(timeLeft, TimeFormat.Component.Hour, TimeFormat.Component.Minute);
        }

        private void DisplayTimerBar(bool display)
        {
            searchingTimeSlider.gameObject.SetActive(display);
        }
    }
}
