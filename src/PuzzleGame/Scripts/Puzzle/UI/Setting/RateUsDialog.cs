/*
 * A rating dialog with a header, a description and a row of star buttons. Init has to be called
 * after creation: it fills the localized texts and initialises the star controller, and the stars
 * do not react to clicks until then.
 */
using TaltaTix.Dialog;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Settings
{
    public class RateUsDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private Text headerText;

        [SerializeField]
        [NotNull]
        private Text descriptionText;

        [SerializeField]
        [NotNull]
        private RateUsStarController starController;

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }

        public void Init()
        {
            SetHeaderText(LocalizationKey.SettingRateUsDialogTitle.Get());
            SetDescriptionText(LocalizationKey.SettingRateUsDialogDescription.Get());

            // Init resets every star to empty and adds a click handler to each one.
            starController.Init();
        }

        private void SetHeaderText(string text)
        {
            headerText.text = text;
        }

        private void SetDescriptionText(string text)
        {
            descriptionText.text = text;
        }
    }
}
