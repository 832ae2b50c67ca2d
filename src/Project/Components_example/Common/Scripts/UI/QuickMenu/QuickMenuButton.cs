/*
 * A quick-menu button whose label text, text colour, sprite and interactable state are filled in
 * from a ButtonConfig by Init.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.UI;

namespace TaltaTix.Hope.UI.Common.QuickMenu
{
    public class QuickMenuButton : HopeButton
    {
        #region Serialized Field
        [SerializeField] 
        private Image buttonImage;

        [SerializeField]
        private Text buttonText;
        #endregion

        #region Public Functions
        public void Init(string text, ButtonConfig config)
        {
            buttonText.text = text;
            // The config colour tints the label, not the button image.
            buttonText.color = config.Color;

            buttonImage.sprite = config.Sprite;

            base.interactable = config.IsInteractable;
        }
        #endregion
    }
}
