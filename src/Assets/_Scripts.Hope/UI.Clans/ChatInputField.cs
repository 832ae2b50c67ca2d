using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;
namespace TaltaTix.Hope.UI.Clans
{
    using System;

    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    using TaltaTix.Utilities;
    using TaltaTix.Hope.UserAuthentication;

    public class ChatInputField : InputField
    {
        public event Action<string> Submited;
        public bool IsSelected { get; private set; }

        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(text);
            }
        }

        protected override void Start()
        {
            // Limit comes from game config and is applied once, at Start.
            characterLimit = GameAuthentication.Instance.GameData.GameConfig.ChatMessageMaxCharacters;
            interactable = true;

            onEndEdit.AddListener(OnInputFinished);
        }
        /// <summary>
        /// Submited fires only when an edit ends while a submit is flagged: the submit key was
        /// pressed, or the on-screen keyboard closed as done without being cancelled. Ending the
        /// edit by deselecting alone sends nothing.
        /// </summary>
        private bool isSubmited;
        private bool isInputFinished;

        public void Clear()
        {
            text = string.Empty;

            // Drops focus so the field is not left active after a message is sent.
            OnDeselect(new BaseEventData(EventSystem.current));
            DeactivateInputField();
        }

        public override void Select()
        {
            base.Select();
            ActivateInputField();
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            base.OnSubmit(eventData);
            this.isSubmited = true;
        }

        private void OnInputFinished(string message)
        {
            this.isInputFinished = true;
        }

        private void Update()
        {
            this.IsSelected = EventSystem.current.currentSelectedGameObject == this.gameObject;

            if(this.m_Keyboard != null)
            {
                // While the keyboard is open, any earlier submit flag is cleared.
                if (this.m_Keyboard.active)
                {
                    this.isSubmited = false;
                }
                if (this.m_Keyboard.done && !this.m_Keyboard.wasCanceled)
                {
                    this.isSubmited = true;
                }
            }

            // The end-of-edit flag is used up every frame it is set. A submit flag with no end of
            // edit waits for the next one.
            if (this.isInputFinished)
            {
                this.isInputFinished = false;
                if (this.isSubmited)
                {
                    this.isSubmited = false;
                    Submited?.Invoke(this.text);
                }
            }
        }
    }
}
