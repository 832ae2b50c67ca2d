namespace TaltaTix.Hope.UI.CinematicManagement
{
    using TaltaTix.Dialog;
    using UnityEngine;

    using TaltaTix.Hope.CinematicManagement;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.Sound;
    using TaltaTix.Hope.Tutorial;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;

    public class CinematicDialog : BaseDialog
    {
        [SerializeField, NotNull]
        private HopeButton showSkipButtonButton;

        [SerializeField, NotNull]
        private HopeButton skipButton;

        public override DialogLayer GetDialogLayer { get { return DialogLayer.Normal; } }
        protected override void OnCreated()
        {
            base.OnCreated();

            this.showSkipButtonButton.ButtonClicked += OnClickShowSkipButtonButton;
            this.skipButton.ButtonClicked += OnClickSkipButton;

            // Skipping takes two taps. The first tap only reveals the skip button.
            this.skipButton.gameObject.SetActive(false);
        }
        /// <summary>
        /// Mirrors the subscriptions made in OnCreated.
        /// </summary>
        protected override void OnClosed()
        {
            base.OnClosed();

            this.showSkipButtonButton.ButtonClicked -= OnClickShowSkipButtonButton;
            this.skipButton.ButtonClicked -= OnClickSkipButton;
        }

        private void OnClickShowSkipButtonButton()
        {
            this.skipButton.gameObject.SetActive(true);
        }

        private void OnClickSkipButton()
        {
            // This only stops the cinematic and does not close the dialog.
            CinematicManager.Instance.Stop();
        }
    }
}
