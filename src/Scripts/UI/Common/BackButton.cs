/*
 * Closes the top dialog when the back button is pressed. This happens only if the optional
 * validation callback allows it and the top dialog allows it too, when that dialog implements
 * IClosingValidatable. The page-back sound plays once that dialog reports it has closed.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using TaltaTix.UI;
using TaltaTix.Utilities;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class BackButton : HopeButton
    {
        private System.Func<bool> validationFunction;

        public void SetValidationFunction(System.Func<bool> validationFunction)
        {
            this.validationFunction = validationFunction;
        }
        
        protected override void OnClicked()
        {
            var currentDialog = DialogManager.Instance.GetTopDialog() as IClosingValidatable;
            // No callback set counts as valid, and a top dialog without IClosingValidatable counts
            // as allowing the close.
            bool isValid = validationFunction == null || validationFunction.Invoke();
            bool isCloseAllowed = currentDialog == null || currentDialog.IsCloseAllowed();
            if (isValid && isCloseAllowed)
            {
                var dialog = DialogManager.Instance.GetTopDialog();
                dialog.DialogClosed += _ => { Singleton<SoundManager>.Instance.Play(SoundIDs.PageBackward.Path); };
                DialogManager.Instance.Back();
            }
        }
    }
}
