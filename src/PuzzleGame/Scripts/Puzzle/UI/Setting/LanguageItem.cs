/*
 * A button that stands for one language. SetLanguageText stores the code and shows that language's
 * display name. Clicking runs DisplayHighlight(true). Turning the highlight on changes the
 * background and raises Highlighted, so the owning list can switch its other items off; turning it
 * off raises nothing.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.Utilities;
using TaltaTix.Utilities.Inspector;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Settings
{
    public class LanguageItem : HopeButton
    {
        [SerializeField]
        [NotNull]
        private Text langaugeText;

        [SerializeField]
        [NotNull]
        private Image backgroundImage;

        [SerializeField]
        [NotNull]
        private Sprite normalSprite;

        [SerializeField]
        [NotNull]
        private Sprite hightLightSprite;

        /// <summary>
        /// Holds the language code passed to SetLanguageText, not the display name.
        /// </summary>
        public string Language { get; private set; }

        /// <summary>
        /// True while the background shows the highlight sprite. The off state sets the sprite to
        /// null, so this becomes false.
        /// </summary>
        public bool IsHightLight
        {
            get
            {
                return backgroundImage.sprite == hightLightSprite;
            }
        }

        /// <summary>
        /// Raised only when the highlight is turned on.
        /// </summary>
        public Action<LanguageItem> Highlighted;

        public void SetLanguageText(string text)
        {
            Language = text;
            langaugeText.text = LocalizationHelper.GetLanguageName(text);
        }

        /// <summary>
        /// The off state clears the sprite and sets alpha to zero, which hides the background
        /// entirely rather than swapping in a different sprite.
        /// </summary>
        public void DisplayHighlight(bool display)
        {
            var selectedSprite = display ? hightLightSprite : null;
            backgroundImage.sprite = selectedSprite;

            var spriteColor = backgroundImage.color;
            if (display)
            {
                spriteColor.a = 255;
                backgroundImage.color = spriteColor;

                if (Highlighted != null)
                {
                    Highlighted(this);
                }
            }
            else
            {
                spriteColor.a = 0;
                backgroundImage.color = spriteColor;
            }

            backgroundImage.sprite = selectedSprite;
        }

        protected override void OnClicked()
        {
            base.OnClicked();

            DisplayHighlight(true);
        }
    }
}
