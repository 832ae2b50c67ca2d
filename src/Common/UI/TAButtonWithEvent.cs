using System;
using TaltaTix.Dialog;

namespace TaltaTix.UI
{
    /// <summary>
    /// Button that raises <see cref="ButtonClicked"/> on a click; it only reacts while the dialog holding it is interactable.
    /// </summary>
    public class TAButtonWithEvent : TAButton
    {
        public event Action ButtonClicked;

        private BaseDialog containerDialog;

        public void SetContainerDialog(BaseDialog dialog)
        {
            containerDialog = dialog;
        }

        protected override void RaiseOnClicked()
        {
            if (IsLogicalInteractable())
            {
                OnClicked();
                ButtonClicked?.Invoke();
            }
        }

        protected override bool IsLogicalInteractable()
        {
            return base.IsLogicalInteractable() && (containerDialog == null || containerDialog.Interactable);
        }
    }
}
