/*
 * Base for dialogs on the modal layer, which DialogManager keeps in its modal stack above normal
 * dialogs. Init writes the title and message into the serialized Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Dialog
{
    public abstract class ModalDialog : BaseDialog
    {
        [SerializeField] protected Text titleText;
        [SerializeField] protected Text messageText;

        public override DialogLayer GetDialogLayer { get { return DialogLayer.Modal; } }

        protected void Init(string title, string message)
        {
            titleText.text = title;
            messageText.text = message;
        }
    }
}
