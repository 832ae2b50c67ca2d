/*
 * Declares RestartDialog, a ModalDialog that reports the Modal dialog layer; its other behaviour
 * is inherited from ModalDialog.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.AssetBundle;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Title;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using TaltaTix.Hope.UI.Rank;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Hope.Utilities;
using TaltaTix.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI
{
    public class RestartDialog : ModalDialog
    {
        public override DialogLayer GetDialogLayer { get { return DialogLayer.Modal; } }
    }
}
