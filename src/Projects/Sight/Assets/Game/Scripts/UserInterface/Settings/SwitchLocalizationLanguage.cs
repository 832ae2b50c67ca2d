/*
 * Cycles through the localization manager's supported language codes with the left and right
 * switch controls, wrapping at both ends. Each step applies immediately by asking the manager to
 * change language, and a loading overlay stays up until the language data has been parsed.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Localization;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Settings
{
    public class SwitchLocalizationLanguage : SwitchBase
    {
        private List<string> values;
        private int valueSelected;

        protected override void Awake()
        {
            base.Awake();

            values = new List<string>();
            foreach (LocalizationSupportedLanguage language in LocalizationManager.Instance.GetSupportedLanguages())
            {
                values.Add(language.GetLanguageCode());
            }

            // IndexOf gives -1 when the current code is not in the list, and SetValue wraps that
            // to the last language. Either way, Awake also triggers a language load and shows the
            // overlay.
            int localizationIndex = values.IndexOf(LocalizationManager.Instance.CurrentLanguageCode);
            SetValue(localizationIndex);
        }

        protected override void SwitchLeft()
        {
            base.SwitchLeft();
            SetValue(valueSelected - 1);
        }
        
        protected override void SwitchRight()
        {
            base.SwitchRight();
            SetValue(valueSelected + 1);
        }

        /// <summary>
        /// Out-of-range input wraps: -1 becomes Count-1 and Count becomes 0. With three languages,
        /// a left step from index 0 lands on index 2.
        /// </summary>
        public void SetValue(int ipnut)
        {
            int value = ipnut;
            if (value < 0)
            {
                value = values.Count - 1;
            }
            if (value >= values.Count)
            {
                value = 0;
            }

            valueSelected = value;

            UpdateLabel(values[valueSelected].ToUpper());

            LoadingOverlay.ShowLoading(true);

            // The handler unsubscribes itself on the first parse notification, so each
            // subscription made here is matched by one removal.
            LocalizationManager.Instance.LanguageDataParsed += OnChangeLanguage;
            LocalizationManager.Instance.ChangeLanguage(values[value]);
        }

        private  void OnChangeLanguage()
        {           
            LoadingOverlay.LoadingFinish();
            LocalizationManager.Instance.LanguageDataParsed -= OnChangeLanguage;
        }
    }
}
