/*
 * A toggle whose sprite and localized label reflect its state: it shows the deactivate look while
 * on and the activate look while off. User changes raise ActivationButtonClicked with the new
 * state. RefreshButtonStatus sets the state from code and suppresses that event by raising
 * isRefreshing around the assignment.
 */
using System;
using TaltaTix.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class ActivationToggle : TAToggle
    {
        [SerializeField] private Image buttonImage;
        [SerializeField] private Text buttonText;
        [SerializeField] private Sprite activatedSprite;
        [SerializeField] private Sprite deactivatedSprite;

        public event Action<bool> ActivationButtonClicked;

        private bool isRefreshing;

        public void RefreshButtonStatus(bool isActive)
        {
            isRefreshing = true;
            this.isOn = isActive;
            isRefreshing = false;
        }
        
        protected override void Awake()
        {
            base.Awake();

            // Registered after base.Awake, so the graphic updates on every value change, whether
            // it comes from the user or from a refresh.
            onValueChanged.AddListener(OnValueChanged);
        }

        private void UpdateButtonGraphic()
        {
            buttonImage.sprite = isOn ? deactivatedSprite : activatedSprite;
            buttonText.text = isOn ? "common/buttons/deactivate".Get() : "common/buttons/activate".Get();
        }

        private void OnValueChanged(bool isOn)
        {
            UpdateButtonGraphic();

            if(!isRefreshing)
                ActivationButtonClicked?.Invoke(isOn);
        }
    }
}
