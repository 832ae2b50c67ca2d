/*
 * A dialog on the normal layer whose only behaviour is setting its localized header text.
 */
using TaltaTix.Dialog;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities.Inspector;

namespace TaltaTix.Hope.UI.Settings
{
    public class HelpDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private Text headerText;

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }

        /// <summary>
        /// The header is set in Start, so it is filled once, before the first frame this object is
        /// active.
        /// </summary>
        private void Start()
        {
            SetHeaderText(LocalizationKey.SettingHelpDialogTitle.Get());
        }

        private void SetHeaderText(string text)
        {
            headerText.text = text;
        }
    }
}
