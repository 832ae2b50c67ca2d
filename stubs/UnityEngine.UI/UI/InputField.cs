// Stand-in for Unity's UnityEngine.UI.InputField: headless, there is no on-screen keyboard (m_Keyboard
// stays null). Setting text passes each character through onValidateInput, keeps characterLimit and raises
// onValueChanged when it changes; ending the edit of a focused field raises onEndEdit.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        protected TouchScreenKeyboard m_Keyboard;

        [SerializeField]
        protected string m_Text = string.Empty;

        [SerializeField]
        private int m_CharacterLimit;

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        private bool focused;

        private bool shouldActivateNextUpdate;

        public string text
        {
            get { return m_Text; }
            set { SetText(value); }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnValidateInput onValidateInput { get; set; }

        private void SetText(string value)
        {
            StringBuilder result = new StringBuilder();
            // Unity checks only the first characterLimit characters, so with limit 3 and 'x'
            // rejected, "axbcd" gives "ab" there but "abc" here.
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\0' || (m_CharacterLimit > 0 && result.Length >= m_CharacterLimit))
                {
                    continue;
                }
                char added = onValidateInput != null ? onValidateInput(result.ToString(), result.Length, c) : c;
                if (added != '\0')
                {
                    result.Append(added);
                }
            }
            string newText = result.ToString();
            // Unity compares the raw value instead, so it can raise onValueChanged even when the
            // result is unchanged.
            if (newText == m_Text)
            {
                return;
            }
            m_Text = newText;
            m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>
        /// Focuses at once, where Unity waits for the next LateUpdate.
        /// </summary>
        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                focused = true;
            }
        }

        public void DeactivateInputField()
        {
            if (!focused)
            {
                return;
            }
            focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable() && !focused)
            {
                shouldActivateNextUpdate = true;
            }
        }

        // A submit focuses the field again on its next update, not inside the submit.
        protected virtual void LateUpdate()
        {
            if (shouldActivateNextUpdate)
            {
                shouldActivateNextUpdate = false;
                ActivateInputField();
            }
        }
    }
}
