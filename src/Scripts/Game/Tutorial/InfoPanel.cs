/*
 * A serializable plain class that holds inspector-assigned references for a tutorial message
 * panel. Show writes the message and then activates the panel's GameObject, and Hide deactivates
 * it. DisplayButtonText toggles the button label separately. InfoPanelWithTitle adds a title text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Tutorial
{
    [Serializable]
    public class InfoPanel
    {
        [SerializeField] [TaltaTix.Utilities.Inspector.NotNull] private Text text;
        [SerializeField] [TaltaTix.Utilities.Inspector.NotNull] private Text buttonText;
        [SerializeField] [TaltaTix.Utilities.Inspector.NotNull] private RectTransform rectTransform;

        public void Show(string message)
        {
            this.text.text = message;
            this.rectTransform.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.rectTransform.gameObject.SetActive(false);
        }

        public RectTransform GetRectTransform()
        {
            return this.rectTransform;
        }

        public void DisplayButtonText(bool display)
        {
            this.buttonText.gameObject.SetActive(display);
        }
    }

    [Serializable]
    public class InfoPanelWithTitle : InfoPanel
    {
        [SerializeField] private Text title;

        /// <summary>
        /// This hides the base Show rather than overriding it, so a call made through an InfoPanel
        /// reference reaches the one-argument Show and leaves the title unchanged.
        /// </summary>
        new public void Show(string titleString, string message)
        {
            this.title.text = titleString;
            base.Show(message);
        }
    }
}
