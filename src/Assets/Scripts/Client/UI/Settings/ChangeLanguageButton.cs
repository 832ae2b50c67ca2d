/*
 * Settings button that shows the current language's name and opens a LanguageChangeDialog when
 * clicked. The label is set in Awake and again each time LocalizationManager raises
 * LanguageDataParsed, and OnDestroy removes that subscription.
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
    public class ChangeLanguageButton : Common.HopeButton
    {
        [SerializeField, NotNull]
        private Text buttonText;
        
        protected override void Awake()
        {
            base.Awake();
            SetButtonText();
            Singleton<LocalizationManager>.Instance.LanguageDataParsed += SetButtonText;
        }
        
        protected override void OnClicked()
        {
            base.OnClicked();
            LanguageChangeDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<LanguageChangeDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }

        private void SetButtonText()
        {
            buttonText.text = LocalizationHelper.GetLanguageName(Singleton<LocalizationManager>.Instance.CurrentLanguageCode);
        }

        protected override void OnDestroy()
        {
            // Unsubscribes only while the LocalizationManager instance still exists.
            if (Singleton<LocalizationManager>.HasInstance)
            {
                Singleton<LocalizationManager>.Instance.LanguageDataParsed -= SetButtonText;
            }
        }
    }
}
