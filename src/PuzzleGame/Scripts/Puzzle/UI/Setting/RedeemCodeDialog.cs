/*
 * A redeem-code dialog with a header, an input field and a redeem button. The button is wired in
 * Awake and the header is localized in Start. Pressing redeem with a null or empty field opens a
 * RedeemCodeResponseDialog in its failure state.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Settings
{
    public class RedeemCodeDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private Text headerText;

        [SerializeField]
        [NotNull]
        private HopeButton redeemButton;

        [SerializeField]
        [NotNull]
        private InputField inputField;

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }

        private void Awake()
        {
            redeemButton.ButtonClicked += OnRedeemButtonClicked;
        }

        private void Start()
        {
            SetHeaderText(LocalizationKey.SettingRedeemCodeDialogTitle.Get());
        }

        private void SetHeaderText(string text)
        {
            headerText.text = text;
        }

        private void OnRedeemButtonClicked()
        {
            // IsNullOrEmpty rejects only "" and null. A code made only of spaces gets past this
            // check.
            if (string.IsNullOrEmpty(inputField.text))
            {
                var redeemResponeDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<RedeemCodeResponseDialog>();
                // Init runs before ShowDialog, so the response dialog shows the right panel from
                // its first frame.
                redeemResponeDialog.Init(RedeemCodeResponseDialog.RedeemCodeResponse.Failure);
                MonoSingleton<DialogManager>.Instance.ShowDialog(redeemResponeDialog);
                return;
            }
        }
    }
}
