/*
 * A settings button whose label shows log in or log out, depending on the current player's social
 * login state. The label is set in Awake and refreshed whenever language data is parsed. Clicking
 * opens LoginWithFacebookDialog and passes this button to it, so the dialog can refresh the label
 * after a successful connection.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Settings
{
    public class LoginWithFacebookButton : HopeButton
    {
        [SerializeField]
        [NotNull]
        private Text buttonText;

        /// <summary>
        /// Public so that LoginWithFacebookDialog can call it after the login state changes.
        /// </summary>
        public void UpdateLoginText()
        {
            var isLogin = PlayerManagement.CurrentPlayer.IsSocialLoggedIn;
            buttonText.text = isLogin ? LocalizationKey.SettingsDialogButtonFacebookLogout.Get() : LocalizationKey.SettingsDialogButtonFacebookLogin.Get();
        }

        protected override void Awake()
        {
            base.Awake();

            UpdateLoginText();

            Singleton<Localization.LocalizationManager>.Instance.LanguageDataParsed += UpdateLoginText;
        }

        protected override void OnClicked()
        {
            base.OnClicked();

            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<LoginWithFacebookDialog>();
            // Init runs before ShowDialog, so the dialog's texts and connection handlers are in
            // place when it appears.
            dialog.Init(this);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removes the handler so the localization singleton, which outlives this button, does
            // not call UpdateLoginText on a destroyed object.
            Singleton<Localization.LocalizationManager>.Instance.LanguageDataParsed -= UpdateLoginText;
        }
    }
}
