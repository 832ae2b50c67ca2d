/*
 * Dialog on the normal layer with a header text, a description text, an input field and a send
 * button. Awake connects the button's ButtonClicked event to OnSendButtonClicked.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Settings;
using TaltaTix.Hope.UI.Common;
using UnityEngine.UI;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using TaltaTix.Localization;

namespace TaltaTix.Hope.UI.Settings
{
    public class FeedbackDialog : BaseDialog
    {
        public override DialogLayer GetDialogLayer { get { return DialogLayer.Normal; } }

        [SerializeField, NotNull]
        private Text headerText;

        [SerializeField, NotNull]
        private Text descriptionText;

        [SerializeField, NotNull]
        private HopeButton sendButton;
        [SerializeField, NotNull]
        private InputField inputField;

        private void Awake()
        {
            sendButton.ButtonClicked += OnSendButtonClicked;
        }

        private void SetHeaderText(string text)
        {
            headerText.text = text;
        }

        private void SetDescriptionText(string text)
        {
            descriptionText.text = text;
        }
        
        private void OnSendButtonClicked()
        {
        }
    }
}
