/*
 * Shows a debug dialog with a header, a message and a text field, and hands the entered text to a
 * callback when Yes or No is pressed. The name-validation variant hooks the field's events. Each
 * typed character is rejected unless the whole text still matches the keyboard pattern. When
 * editing ends, the full name must match the save pattern and pass the bad-word filter, or the
 * field is cleared. Deactivate unhooks those events and clears the callback, so each activation
 * sees only its own listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.UI;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Utilities;
using TaltaTix.BadWord;
using System.Text.RegularExpressions;

namespace TaltaTix.Hope.DebugUI
{
    public class DebugInputUI : MonoBehaviour
    {
        private const string defaultInputText = "";
        
        private Action<string> InputCallback;
        private bool passedValidation;
        private bool isRequiredValidation;

        [SerializeField, NotNull]
        private Text header;
        [SerializeField, NotNull]
        private Text message;
        [SerializeField, NotNull]
        private TAButtonWithEvent yesButton;
        [SerializeField, NotNull]
        private TAButtonWithEvent noButton;
        [SerializeField, NotNull]
        private InputField inputField;
        [SerializeField, NotNull]
        private CharacterNameConfig characterNameConfig;

        public void ActivateAndSetup(string headerText, string messageText, Action<string> callback)
        {
            isRequiredValidation = false;
            passedValidation = false;
            header.text = headerText;
            message.text = messageText;
            // Callbacks are combined with +=, and Deactivate sets the delegate to null after each
            // answer, so an answer reaches only the callbacks added since the last answer.
            InputCallback += callback;
            gameObject.SetActive(true);
        }

        public void ActivateAndSetupWithInputNameValidation(string headerText, string messageText, Action<string> callback)
        {
            isRequiredValidation = true;
            passedValidation = false;
            header.text = headerText;
            message.text = messageText;
            inputField.onEndEdit.AddListener(OnNameEndEdit);
            inputField.onValidateInput += OnNameValidate;
            InputCallback += callback;
            gameObject.SetActive(true);
        }

        private void OnNameEndEdit(string name)
        {
            var nameMatch = Regex.Match(name, characterNameConfig.NameMatchSavePattern);
            // A successful match may cover only part of the text, so the matched text must equal
            // the whole name; with a letters-only pattern, "Bob1" matches only "Bob" and is
            // cleared.
            var isNameMatch = nameMatch.Success && nameMatch.Value == name;
            if (!isNameMatch || Singleton<BadWordFilter>.Instance.HasBadWord(name))
            {
                inputField.text = string.Empty;
            }
            else
            {
                passedValidation = true;
            }
        }

        private char OnNameValidate(string text, int charIndex, char addedChar)
        {
            var resultText = text.Insert(charIndex, addedChar.ToString());
            var nameMatch = Regex.Match(resultText, characterNameConfig.NameMatchKeyboardPattern);
            if (!nameMatch.Success || nameMatch.Value != resultText)
            {
                // Returning the null character makes InputField drop the typed character.
                return '\0';
            }

            return addedChar;
        }
        
        private void OnAnswer(bool isConfirm)
        {
            // When validation is required and no name has passed, the dialog closes without
            // calling back, even when No is pressed.
            if (!isRequiredValidation || passedValidation )
            {
                if (InputCallback != null)
                {
                    InputCallback(isConfirm ? inputField.text : null);
                }
            }
            Deactivate();
        }

        private void Deactivate()
        {
            inputField.text = string.Empty;
            if (isRequiredValidation)
            {
                inputField.onEndEdit.RemoveListener(OnNameEndEdit);
                inputField.onValidateInput -= OnNameValidate;
            }
            InputCallback = null;
            gameObject.SetActive(false);
        }

        private void Awake()
        {
            inputField.text = string.Empty;
            yesButton.ButtonClicked += () => OnAnswer(true);
            noButton.ButtonClicked += () => OnAnswer(false);
        }
    }
}
