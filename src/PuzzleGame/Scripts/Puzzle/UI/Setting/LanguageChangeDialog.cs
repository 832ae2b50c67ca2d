/*
 * A dialog that lets the player pick a language. OnCreated builds one LanguageItem per supported
 * language, keyed by language code. OnActive highlights the current language. Highlighting an
 * item, by click or by code, raises its Highlighted event, which clears the other items and
 * records the chosen code. Select shows a loading overlay and asks the localization manager to
 * switch; the dialog closes once the new language data is parsed. Cancel closes without changing
 * anything.
 */
using System.Collections.Generic;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Localization;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Settings
{
    public class LanguageChangeDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private Text titleText;

        [SerializeField]
        [NotNull]
        private LanguageItem languageItemPrefab;

        [SerializeField]
        [NotNull]
        private RectTransform languageItemContainer;

        [SerializeField]
        [NotNull]
        private HopeButton cancelButton;

        [SerializeField]
        [NotNull]
        private HopeButton selectButton;

        [SerializeField]
        [NotNull]
        private Text cancelButtonText;

        [SerializeField]
        [NotNull]
        private Text selectButtonText;

        /// <summary>
        /// Maps language code to its item. Dictionary.Add throws if two supported languages report
        /// the same code.
        /// </summary>
        private Dictionary<string, LanguageItem> languageItemLookup = new Dictionary<string, LanguageItem>();
        /// <summary>
        /// Written only by HandleOnHighlighted. Because OnActive highlights the current language,
        /// which raises Highlighted, this holds the current code after activation and before the
        /// player picks anything.
        /// </summary>
        private string currentSelectedLanguage = string.Empty;

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }

        private void Awake()
        {
            cancelButton.ButtonClicked += HandleOnCancelButtonClicked;
            selectButton.ButtonClicked += HandleOnSelectButtonClicked;

            cancelButtonText.text = LocalizationKey.CommonButtonsCancel.Get();
            selectButtonText.text = LocalizationKey.CommonButtonsSelect.Get();
            titleText.text = LocalizationKey.SettingLanguageChangeDialogTitle.Get();
        }

        protected override void OnCreated()
        {
            base.OnCreated();

            CreateLanguageItem();
        }

        protected override void OnActive()
        {
            base.OnActive();

            HighlightCurrentSelectedLanguage();
        }

        private void CreateLanguageItem()
        {
            foreach (var supportedLanguage in Singleton<LocalizationManager>.Instance.GetSupportedLanguages())
            {
                // Each item is parented under the container, so the container's layout decides the
                // list order. The list follows the order GetSupportedLanguages returns.
                var createdLanguageItem = Instantiate(languageItemPrefab, languageItemContainer);
                createdLanguageItem.SetLanguageText(supportedLanguage.GetLanguageCode());
                createdLanguageItem.Highlighted += HandleOnHighlighted;

                languageItemLookup.Add(supportedLanguage.GetLanguageCode(), createdLanguageItem);
            }
        }

        /// <summary>
        /// Turns off every item except the one that raised the event. DisplayHighlight(false) does
        /// not raise Highlighted, so this does not recurse. For example, with en, fr and de
        /// showing, clicking fr switches en and de off, leaves fr on and stores "fr".
        /// </summary>
        private void HandleOnHighlighted(LanguageItem languageItem)
        {
            foreach (var languageItemPair in languageItemLookup)
            {
                if (languageItemPair.Value != languageItem)
                {
                    languageItemPair.Value.DisplayHighlight(false);
                }
            }

            currentSelectedLanguage = languageItem.Language;
        }

        private void HighlightCurrentSelectedLanguage()
        {
            // Debug.Assert only reports the problem. If the current code is missing, the indexer
            // on the next line still throws KeyNotFoundException.
            Debug.Assert(languageItemLookup.ContainsKey(Singleton<LocalizationManager>.Instance.CurrentLanguageCode), string.Format("Cannot find current language code in lookup: {0}", Singleton<LocalizationManager>.Instance.CurrentLanguageCode));

            languageItemLookup[Singleton<LocalizationManager>.Instance.CurrentLanguageCode].DisplayHighlight(display: true);
        }

        private void HandleOnSelectButtonClicked()
        {
            LoadingOverlay.ShowLoading(true);
            // The handler is subscribed before ChangeLanguage is called, so the event is not
            // missed if the manager raises it during that call.
            Singleton<LocalizationManager>.Instance.LanguageDataParsed += HandleOnLanguageChanged;
            Singleton<LocalizationManager>.Instance.ChangeLanguage(currentSelectedLanguage);
        }

        private void HandleOnLanguageChanged()
        {
            LoadingOverlay.LoadingFinish();

            // Unsubscribing keeps later language parses, started from elsewhere, from running this
            // handler and closing the dialog again.
            Singleton<LocalizationManager>.Instance.LanguageDataParsed -= HandleOnLanguageChanged;

            Close();
        }

        private void HandleOnCancelButtonClicked()
        {
            Close();
        }
    }
}
