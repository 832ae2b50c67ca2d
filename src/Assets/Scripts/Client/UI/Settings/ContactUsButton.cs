/*
 * Settings button whose label is read from the localization key common/buttons/contact-us in
 * Awake. A click only writes a debug log line and does not run the base click handling.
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
    public class ContactUsButton : Common.HopeButton
    {
        [SerializeField, NotNull]
        private Text buttonText;
        
        protected override void Awake()
        {
            base.Awake();
            SetButtonText(LocalizationKeyExtension.Get("common/buttons/contact-us", null, true));
        }
        
        protected override void OnClicked()
        {
            Debug.Log("ContactUS button clicked");
        }
        
        private void SetButtonText(string text)
        {
            buttonText.text = text;
        }
    }
}
