/*
 * Component base for per-dialog show and hide animations. The player calls Init with the dialog
 * before starting Show or Hide, and subclasses reach that dialog as Dialog.
 */
using System.Collections;
using UnityEngine;

namespace TaltaTix.Dialog.Transition
{
    public abstract class DialogTransition : MonoBehaviour
    {
        protected BaseDialog Dialog{get; private set;}

        public void Init(BaseDialog dialog)
        {
            this.Dialog = dialog;
        }

        public abstract IEnumerator Show();
        public abstract IEnumerator Hide();
    }
}
