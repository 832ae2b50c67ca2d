/*
 * Settings button whose label is set in Awake from the localization key common/buttons/faq, with
 * its click handling overridden.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Settings;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.Utilities;
using TaltaTix.Localization;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Settings
{
    public class FAQButton : Common.HopeButton
    {
        [SerializeField, NotNull]
        private Text buttonText;
        
        protected override void Awake()
        {
            base.Awake();
            SetButtonText(LocalizationKeyExtension.Get("common/buttons/faq", null, true));
        }
        
        protected override void OnClicked()
        {
           
        }
        
        private void SetButtonText(string text)
        {
            buttonText.text = text;
        }
    }
}
